using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net.Config;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Groups the select commands and identifiers used to reach the CPR application and directory
    /// on the card.
    /// </summary>
    class CPR : BIDMemoryMap
    {
        public CPR()
        { }

        #region Public Static Const
        /**********************************
        * SELRODEX Applet Command
        ***********************************/
        public const string SELECT_SELRODEX_APPLET = "00A404000CA00000001840000001634200";

        /// <summary>
        /// SELECT of the master file 3F00.
        /// </summary>
        public const string SELECT_MF = "00A4000C023F00";

        public const string SELECT_EF_DIR = "00A4000C022F00";

        /// <summary>
        /// SELECT of the CPR directory 7000, the parent of the personal data file 7001.
        /// </summary>
        public const string SELECT_CPR_DF = "00A4000C027000";

        public const string SELRODEX_APPLET = "A00000001840000001634200";

        public const string MF_ID = "00a40004023f00";

        public const string EF_DIR_ID = "2F00";

        public const string CPR_DF_ID = "7000";

        #endregion
    }
}
