/*
 * Decodes a 512-byte contact and address record into string fields. Each field is a fixed slice of
 * the inherited buffer, decoded as UTF-8, trimmed of trailing whitespace and stripped of NUL
 * characters. Contact data comes first: email 0–63, then two 12-byte numbers from 64 to 87. The
 * address starts at 105 with flat, building and road numbers and names, then block number and
 * names, and ends with a 4-byte governorate number at 508–511. Arabic name fields are twice the
 * width of their English counterparts.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    public class CPR5:BIDMemoryMap
    {
        /// <summary>
        /// Select command for file identifier 0005 under the current DF.
        /// </summary>
        private const string SELECT_EF = "00A4020C020005";

        public CPR5()
        {
            // The buffer must span all 512 bytes, since the governorate slice ends exactly at the
            // last one.
            EFSize = 512;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get
            {
                byte[] strNo = new byte[64];
                Array.Copy(buffer, 0, strNo, 0, 64); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Contact No - max 12 bytes
        /// </summary>
        public string ContactNo
        {
            get
            {
                byte[] strNo = new byte[12];
                // Bytes 64–75; ResidenceNo follows at 76.
                Array.Copy(buffer, 64, strNo, 0, 12); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Residence No - 12 bytes
        /// </summary>
        public string ResidenceNo
        {
            get
            {
                byte[] strNo = new byte[12];
                Array.Copy(buffer, 76, strNo, 0, 12); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Flat No - 4 bytes
        /// </summary>
        public string FlatNo
        {
            get
            {
                byte[] strNo = new byte[4];
                // Address fields start at 105 and run contiguously from here to the end of the
                // buffer.
                Array.Copy(buffer, 105, strNo, 0, 4); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Building No - 4 bytes
        /// </summary>
        public string BuildingNo
        {
            get
            {
                byte[] strNo = new byte[4];
                Array.Copy(buffer, 109, strNo, 0, 4); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Building Alpha - 1 byte
        /// </summary>
        public string BuildingAlpha
        {
            get
            {
                byte[] strNo = new byte[1];
                // One byte at 113; its Arabic form follows in two bytes at 114–115.
                Array.Copy(buffer, 113, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Building Alpha Arabic - 2 bytes 
        /// </summary>
        public string BuildingAlphaArabic
        {
            get
            {
                // Only 2 bytes are copied into this 4-byte array. The 2 left at zero decode to NUL
                // characters that Replace removes, so the result equals decoding the two bytes
                // alone. Two UTF-8 bytes hold one Arabic letter.
                byte[] strNo = new byte[4];
                Array.Copy(buffer, 114, strNo, 0, 2); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Road No - 4 bytes
        /// </summary>
        public string RoadNo
        {
            get
            {
                byte[] strNo = new byte[4];
                // Bytes 116–119, directly after the two Arabic building bytes.
                Array.Copy(buffer, 116, strNo, 0, 4); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Road Name - 64 bytes
        /// </summary>
        public string RoadName
        {
            get
            {
                byte[] strNo = new byte[64];
                // Bytes 120–183; the Arabic road name follows with 128 bytes, double this width.
                Array.Copy(buffer, 120, strNo, 0, 64); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Road Name Arabic - 128 bytes
        /// </summary>
        public string RoadNameArabic
        {
            get
            {
                byte[] strNo = new byte[128];
                // 184 + 128 = 312, where the block number begins.
                Array.Copy(buffer, 184, strNo, 0, 128); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// BlockNo - 4 Bytes
        /// </summary>
        public string BlockNo
        {
            get
            {
                byte[] strNo = new byte[4];
                // Bytes 312–315.
                Array.Copy(buffer, 312, strNo, 0, 4); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Block Name - 64 bytes
        /// </summary>
        public string BlockName
        {
            get
            {
                byte[] strNo = new byte[64];
                // Bytes 316–379; the Arabic block name follows at 380.
                Array.Copy(buffer, 316, strNo, 0, 64); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Block Name Arabic- 128 Bytes
        /// </summary>
        public string BlockNameArabic
        {
            get
            {
                byte[] strNo = new byte[128];
                // 380 + 128 = 508, where the governorate number begins.
                Array.Copy(buffer, 380, strNo, 0, 128); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Governorate No - 4 Bytes
        /// </summary>
        public string GovernorateNo
        {
            get
            {
                byte[] strNo = new byte[4];
                // Last 4 bytes of the record: 508 + 4 = 512, matching EFSize.
                Array.Copy(buffer, 508, strNo, 0, 4); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }
    }
}
