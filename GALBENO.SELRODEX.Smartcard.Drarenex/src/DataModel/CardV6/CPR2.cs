using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the card dates file; the three fields lie back to back from offset zero.
    /// </summary>
    public class CPR2 : BIDMemoryMap
    {
        #region Consts

        /// <summary>
        /// Number of bytes read from the file; the three field lengths must fit inside it.
        /// </summary>
        private const int CPR2_SIZE = 36;

        /// <summary>
        /// SELECT command with the file identifier 0002 in its last four hex digits, matching
        /// EF_ID.
        /// </summary>
        private const string SELECT_EF = "00A4020C020002";

        public const string EF_ID = "0002";

        #endregion Consts

        #region Constructors

        public CPR2()
        {
            EFSize = CPR2_SIZE;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #endregion Constructors

        #region  Accessors

        public string CardExpiryDate
        {
            get
            {
                byte[] data = new byte[Constant.CardExpiryDate_LENGTH];
                Array.Copy(buffer, 0, data, 0, Constant.CardExpiryDate_LENGTH);
                // Trim removes spaces at both ends, but zero bytes are not removed in this file,
                // unlike the name accessors.
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string CardIssueDate
        {
            get
            {
                byte[] data = new byte[Constant.CardIssueDate_FIRST_NAME_LENGTH];
                // Issue date follows the expiry date directly.
                Array.Copy(buffer, 0 + Constant.CardExpiryDate_LENGTH, data, 0, Constant.CardIssueDate_FIRST_NAME_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string IssuingAuthority
        {
            get
            {
                byte[] data = new byte[Constant.IssuingAuthority_LENGTH];
                // Issuing authority follows both dates.
                Array.Copy(buffer, 0 + Constant.CardExpiryDate_LENGTH + Constant.CardIssueDate_FIRST_NAME_LENGTH, data, 0, Constant.IssuingAuthority_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        #endregion  Accessors
    }
}
