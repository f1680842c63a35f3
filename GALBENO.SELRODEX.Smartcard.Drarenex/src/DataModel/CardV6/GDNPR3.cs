using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the visa and residence permit file in its 33-byte layout without the permit issue date.
    /// </summary>
    class GDNPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

        public GDNPR3()
        {
            // Visa and permit field lengths together must fit in these 33 bytes.
            EFSize = 33;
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
                // Visa expiry follows the visa number.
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
                byte[] data = new byte[Constant.ResidentPermitNo_LENGTH];
                // Permit number follows visa number, expiry and type.
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH, data, 0, Constant.ResidentPermitNo_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string ResidentPermitExpiryDate
        {
            get
            {
                byte[] data = new byte[Constant.ResidentPermitExpiryDate_LENGTH];
                // Permit expiry follows the permit number directly in this layout.
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH + Constant.ResidentPermitNo_LENGTH, data, 0, Constant.ResidentPermitExpiryDate_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string TypeOfResident
        {
            get
            {
                byte[] data = new byte[Constant.TypeOfResident_LENGTH];
                // Type of resident is the last field.
                Array.Copy(buffer, Constant.VisaNo_LENGTH + Constant.VisaExpiryDate_LENGTH + Constant.VisaType_LENGTH + Constant.ResidentPermitNo_LENGTH + Constant.ResidentPermitExpiryDate_LENGTH, data, 0, Constant.TypeOfResident_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }
        #endregion
    }
}
