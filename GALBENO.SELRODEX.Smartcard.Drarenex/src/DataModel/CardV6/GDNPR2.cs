using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the passport file: number, type, sequence number, issue date and expiry date, stored
    /// back to back.
    /// </summary>
    class GDNPR2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020002";
        public GDNPR2()
        {
            // The five passport field lengths together must not exceed these 47 bytes.
            EFSize = 47;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors
        public string PassportNo
        {
            get
            {
                byte[] data = new byte[Constant.PassportNo_LENGTH];
                Array.Copy(buffer, 0, data, 0, Constant.PassportNo_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string PassportType
        {
            get
            {
                byte[] data = new byte[Constant.PassportType_LENGTH];
                // Type follows the passport number.
                Array.Copy(buffer, Constant.PassportNo_LENGTH, data, 0, Constant.PassportType_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string PassportSequnceNo
        {
            get
            {
                byte[] data = new byte[Constant.PassportSequnceNo_LENGTH];
                // Sequence number follows number and type.
                Array.Copy(buffer, Constant.PassportNo_LENGTH + Constant.PassportType_LENGTH, data, 0, Constant.PassportSequnceNo_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string IssueDate
        {
            get
            {
                byte[] data = new byte[Constant.PassportIssueDate_LENGTH];
                // Issue date comes after the first three fields.
                Array.Copy(buffer, Constant.PassportNo_LENGTH + Constant.PassportType_LENGTH + Constant.PassportSequnceNo_LENGTH, data, 0, Constant.PassportIssueDate_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string ExpiryDate
        {
            get
            {
                byte[] data = new byte[Constant.PassportExpiryDate_LENGTH];
                // Expiry date is the last field of the file.
                Array.Copy(buffer, Constant.PassportNo_LENGTH + Constant.PassportType_LENGTH + Constant.PassportSequnceNo_LENGTH+Constant.PassportIssueDate_LENGTH, data, 0, Constant.PassportExpiryDate_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }
        #endregion
    }
}
