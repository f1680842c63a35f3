/*
 * Holds two hex-digit command strings, the applet select and GDT select; nothing else.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    public class GDT
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
        public const string SELECT_GDT_DF = "00A4000C020201";

        public GDT()
        {
        }
    }
}
