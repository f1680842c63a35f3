namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Holds the select commands for the GDNPR application and its directory.
    /// </summary>
    public class GDNPR
    {
        public GDNPR()
        { }

        #region Public Static Const
        /**********************************
        * SELRODEX Applet Command
        ***********************************/

        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        /// <summary>
        /// SELECT of directory 0301, the parent of the GDNPR files below.
        /// </summary>
        public const string SELECT_GDNPR_DF = "00A4000C020301";

        #endregion
    }
}
