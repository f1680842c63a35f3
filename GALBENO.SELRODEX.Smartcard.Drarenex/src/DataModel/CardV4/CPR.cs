namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    /// <summary>
    /// Holds select commands and is never read as a memory map itself. MF and EF.DIR use P2 = 04
    /// and 00, which ask the card to return file control data. The EF selects elsewhere use P2 0C,
    /// which returns none.
    /// </summary>
    class CPR:BIDMemoryMap
    {
        /// <summary>
        /// AID For SELRODEX Applet
        /// </summary>
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";

        /// <summary>
        /// Select CPR DF (CMN)
        /// </summary>
        public const string SELECT_CPR_DF = "00a40004020101";

        /// <summary>
        /// Select MF
        /// </summary>
        public const string SELECT_MF = "00a40004023f00";

        /// <summary>
         /// Select EFDIR
         /// </summary>
        public const string SELECT_EF_DIR = "00A40200022F00";
    }
}
