/*
 * Only hex SELECT command constants: an applet, a DF, the master file and a directory file.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    internal class CPR : BIDMemoryMap
    { 
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        public const string SELECT_CPR_DF = "00a40004020101";
        public const string SELECT_MF = "00a40004023f00";

        public const string SELECT_EF_DIR = "00A40200022F00";
       
    }
}
