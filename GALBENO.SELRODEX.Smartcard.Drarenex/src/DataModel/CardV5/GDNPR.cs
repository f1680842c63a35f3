/*
 * Holds only hex command strings for selecting an applet and a DF; there is no state.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    public class GDNPR
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
         
        public const string SELECT_GDNPR_DF = "00A4000C020301";       
    }
}
