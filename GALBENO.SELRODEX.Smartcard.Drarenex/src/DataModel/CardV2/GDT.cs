namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    /// <summary>
    /// Command constants only. The applet is selected first, then the GDT DF, before GDT2 can be
    /// read.
    /// </summary>
    public class GDT
    { /// <summary>
      /// AID For SELRODEX Applet
      /// </summary>
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        /// <summary>
        /// Select GDT DF
        /// </summary>
        public const string SELECT_GDT_DF = "00A4000C020201";
    }
}
