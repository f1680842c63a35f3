/*
 * Holds the command strings for the card's application and file selections and adds no fields or
 * parsing to the base memory map.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    internal class CPR : BIDMemoryMap
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
        public const string SELECT_CPR_DF = "00A4000C020101";
        public const string SELECT_MF = "00a40004023f00";
        public const string SELECT_EF_DIR = "00A4010C022F00";


        public CPR()
        {
        }
    }
}
