/*
 * Holds two hex-digit command strings; the second equals CPR1's and GDNPR1's SELECT_EF.
 */
namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    public class GDNPR
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000BF000000078010002494D4D";
        public const string SELECT_GDNPR_DF = "80A40804020001";

        public GDNPR()
        {
        }
    }
}
