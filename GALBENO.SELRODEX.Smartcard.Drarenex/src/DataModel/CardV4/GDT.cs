/*
 * Holds only hex command strings for the applet and for a DF that differs from GDNPR's.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    public class GDT
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        public const string SELECT_GDT_DF = "00A4000C020201";          
    }
}
