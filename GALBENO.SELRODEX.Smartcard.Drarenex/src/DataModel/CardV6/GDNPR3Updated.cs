using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the 44-byte layout of the same file, which adds a permit issue date and uses wider
    /// permit number and resident type fields than GDNPR3.
    /// </summary>
    class GDNPR3Updated:BIDMemoryMap
    {
        /// <summary>
        /// Uses the same file identifier 0003 as GDNPR3; only the layout read from it differs.
        /// </summary>
        private const string SELECT_EF = "00A4020C020003";

        public GDNPR3Updated()
        {
            // 33 bytes of the shorter layout plus 11 more for the wider and added fields.
            EFSize = 33+11;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors
        public string VisaNo
        {
            get
            {
                byte[] data = new byte[Constant.VisaNo_LENGTH];
                Array.Copy(buffer, 0, data, 0, Constant.VisaNo_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string VisaExpiryDate
        {
            get
            {
                byte[] data = new byte[Constant.VisaExpiryDate_LENGTH];
                Array.Copy(buffer, Constant.VisaNo_LENGTH, data, 0, Constant.VisaExpiryDate_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string VisaType
        {
            get
            {
                byte[] data = new byte[Constant.VisaType_LENGTH];
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH, data, 0, Constant.VisaType_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string ResidentPermitNo
        {
            get
            {
                // One byte wider than ResidentPermitNo_LENGTH, and every later offset adds this
                // extra byte.
                byte[] data = new byte[Constant.ResidentPermitNo_LENGTH+1];
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH, data, 0, Constant.ResidentPermitNo_LENGTH+1);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string ResidentPermitIssuanceDate
        {
            get
            {
                byte[] data = new byte[Constant.ResidentPermitIssueDate_LENGTH];
                // The permit issue date sits after the wider permit number and before the permit
                // expiry.
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH + Constant.ResidentPermitNo_LENGTH + 1, data, 0, Constant.ResidentPermitIssueDate_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string ResidentPermitExpiryDate
        {
            get
            {
                byte[] data = new byte[Constant.ResidentPermitExpiryDate_LENGTH];
                // Offset includes the extra permit number byte and the issue date length.
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH + Constant.ResidentPermitNo_LENGTH + 1 + Constant.ResidentPermitIssueDate_LENGTH, data, 0, Constant.ResidentPermitExpiryDate_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string TypeOfResident
        {
            get
            {
                // Two bytes wider than TypeOfResident_LENGTH; together with the other additions
                // this gives the 11 extra bytes of the file size.
                byte[] data = new byte[Constant.TypeOfResident_LENGTH+2];
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH + Constant.ResidentPermitNo_LENGTH + 1 + Constant.ResidentPermitIssueDate_LENGTH + Constant.ResidentPermitExpiryDate_LENGTH, data, 0, Constant.TypeOfResident_LENGTH + 2);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }
        #endregion
    }
}
