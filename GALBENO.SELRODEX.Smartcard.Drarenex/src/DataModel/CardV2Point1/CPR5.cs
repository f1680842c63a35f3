/*
 * Reads address fields from a 512-byte card file, selected by file identifier 0005, at fixed
 * offsets in buffer, and decodes each as UTF-8 text with NULs removed. The constructor sets
 * EFSize, allocates buffer to that size and stores the SELECT command. The getters only read
 * buffer and assume it is at least 512 bytes long.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    public class CPR5 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020005";

        public CPR5()
        {
            // 512 ends exactly at GovernorateNo (508 to 511). The fields are contiguous except for
            // bytes 88 to 104, which no getter here reads.
            EFSize = 512;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

      
        public string Email
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 0, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string ContactNo
        {
            get
            {
                byte[] b = new byte[12];
                Array.Copy(buffer, 64, b, 0, 12);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string ResidenceNo
        {
            get
            {
                byte[] b = new byte[12];
                Array.Copy(buffer, 76, b, 0, 12);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string FlatNo
        {
            get
            {
                byte[] b = new byte[4];
                // FlatNo starts at 105 and not right after ResidenceNo (76 to 87), so every field
                // from here on lies past that 17-byte gap.
                Array.Copy(buffer, 105, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 109, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BuildingAlpha
        {
            get
            {
                byte[] b = new byte[1];
                Array.Copy(buffer, 113, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingAlphaArabic
        {
            get
            {
                byte[] b = new byte[4];
                // Only 2 bytes (114 and 115) are copied into the 4-byte array; the zeros left
                // behind decode to NULs and are stripped by the Replace.
                Array.Copy(buffer, 114, b, 0, 2);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 116, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string RoadName
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 120, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadNameArabic
        {
            get
            {
                byte[] b = new byte[128];
                // 128-byte Arabic field; with two-byte UTF-8 letters that is up to 64 characters.
                Array.Copy(buffer, 184, b, 0, 128);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BlockNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 312, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BlockName
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 316, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BlockNameArabic
        {
            get
            {
                byte[] b = new byte[128];
                Array.Copy(buffer, 380, b, 0, 128);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string GovernorateNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 508, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
    }
}
