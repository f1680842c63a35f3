using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the contact and address file; each field is located by adding the lengths of those
    /// before it.
    /// </summary>
    public class CPR5 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020005";

        public CPR5()
        {
            // All 512 bytes of the file are read so every address field below fits.
            EFSize = 512;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors

        public string Email
        {
            get
            {
                // Zero padding left after the copied bytes is removed together with the unused
                // tail of the array.
                byte[] data = new byte[64];
                Array.Copy(buffer, 0, data, 0, Constant.Email_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string ContactNo
        {
            get
            {
                byte[] data = new byte[12];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH, data, 0, Constant.ContactNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string ResidenceNo
        {
            get
            {
                byte[] data = new byte[12];
                // Reads 12 bytes directly after the contact number.
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH, data, 0, 12);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string FlatNo
        {
            get
            {
                byte[] data = new byte[4];
                // The 29 skipped bytes after the contact number cover the residence number and the
                // bytes up to the flat number; every later offset includes them.
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29, data, 0, Constant.FlatNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingNo
        {
            get
            {
                byte[] data = new byte[4];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH, data, 0, Constant.BuildingNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingAlpha
        {
            get
            {
                byte[] data = new byte[1];
                // One byte for the building letter in Latin script.
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH, data, 0, Constant.BuildingAlpha_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingAlphaArabic
        {
            get
            {
                byte[] data = new byte[4];
                // Four bytes for the building letter in Arabic script, since that letter takes
                // more than one byte in UTF-8.
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH, data, 0, Constant.BuildingAlphaArabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadNo
        {
            get
            {
                byte[] data = new byte[4];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH+Constant.BuildingAlpha_LENGTH+Constant.BuildingAlphaArabic_LENGTH, data,0, Constant.RoadNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadName
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH + Constant.BuildingAlphaArabic_LENGTH + Constant.RoadNo_LENGTH, data, 0, Constant.RoadName_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadNameArabic
        {
            get
            {
                // Arabic fields use larger arrays than their English counterparts because UTF-8
                // Arabic uses two bytes per letter.
                byte[] data = new byte[128];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH + Constant.BuildingAlphaArabic_LENGTH + Constant.RoadNo_LENGTH + Constant.RoadName_LENGTH, data, 0, Constant.RoadNameArabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BlockNo
        {
            get
            {
                byte[] data = new byte[4];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH + Constant.BuildingAlphaArabic_LENGTH + Constant.RoadNo_LENGTH + Constant.RoadName_LENGTH + Constant.RoadNameArabic_LENGTH, data, 0, Constant.BlockNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BlockName
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH + Constant.BuildingAlphaArabic_LENGTH + Constant.RoadNo_LENGTH + Constant.RoadName_LENGTH + Constant.RoadNameArabic_LENGTH + Constant.BlockNo_LENGTH, data, 0, Constant.BlockName_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BlockNameArabic
        {
            get
            {
                byte[] data = new byte[128];
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH + Constant.BuildingAlphaArabic_LENGTH + Constant.RoadNo_LENGTH + Constant.RoadName_LENGTH + Constant.RoadNameArabic_LENGTH + Constant.BlockNo_LENGTH + Constant.BlockName_LENGTH, data, 0, Constant.BlockNameArabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string GovernorateNo
        {
            get
            {
                byte[] data = new byte[4];
                // Governorate number is the last field read from the file and sums every preceding
                // length.
                Array.Copy(buffer, 0 + Constant.Email_LENGTH + Constant.ContactNo_LENGTH + 29 + Constant.FlatNo_LENGTH + Constant.BuildingNo_LENGTH + Constant.BuildingAlpha_LENGTH + Constant.BuildingAlphaArabic_LENGTH + Constant.RoadNo_LENGTH + Constant.RoadName_LENGTH + Constant.RoadNameArabic_LENGTH + Constant.BlockNo_LENGTH + Constant.BlockName_LENGTH + Constant.BlockNameArabic_LENGTH, data, 0, Constant.GovernorateNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        #endregion
    }
}
