namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    /// <summary>
    /// Command constants only, with no buffer. The applet must be selected before the GDNPR DF, and
    /// the DF before its EFs GDNPR1 to GDNPR3.
    /// </summary>
    public class GDNPR
    {
        /// <summary>
        /// AID For SELRODEX Applet
        /// </summary>
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        /// <summary>
        /// Select GDNPR DF
        /// </summary>
        public const string SELECT_GDNPR_DF = "00A4000C020301";  
    }
}
