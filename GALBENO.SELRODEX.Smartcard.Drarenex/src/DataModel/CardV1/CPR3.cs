/*
 * Decodes contact and address fields from a 711-byte buffer that the constructor sets up. Most
 * fields are UTF-8 with NULs trimmed from both ends. The three Arabic fields are UTF-16
 * little-endian and also lose '†', which is how a pair of 0x20 padding bytes decodes. The first
 * field starts at byte 6, and the last, GovernorateNo, ends at byte 710.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    public class CPR3 : BIDMemoryMap
    {
        private const String SELECT_EF = "80A40804020003";

        public CPR3()
        {
            // 711 = 709 + 2, the end of GovernorateNo.
            EFSize = 711;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// 256 bytes from 6 to 261. A value that fills all 256 bytes has no NUL and is returned
        /// whole.
        /// </summary>
        public String Email
        {
            get
            {
                byte[] tmp = new byte[256];

                Array.Copy(buffer, 6, tmp, 0, 256);
         
				return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// ContactNo and ResidenceNo are adjacent 12-byte slots, 262..273 and 274..285.
        /// </summary>
        public String ContactNo
        {
            get
            {
                byte[] tmp = new byte[12];

                Array.Copy(buffer, 262, tmp, 0, 12);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String ResidenceNo
        {
            get
            {
                byte[] tmp = new byte[12];

                Array.Copy(buffer, 274, tmp, 0, 12);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }


        /// <summary>
        /// FlatNo, BuildingNo and RoadNo are 4-byte text slots; nothing here converts them to
        /// numbers.
        /// </summary>
        public String FlatNo
        {
            get
            {
                byte[] tmp = new byte[4];

                Array.Copy(buffer, 303, tmp, 0, 4);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String BuildingNo
        {
            get
            {
                byte[] tmp = new byte[4];

                Array.Copy(buffer, 307, tmp, 0, 4);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// One byte at 311. A byte of 0x80 or above decodes to the UTF-8 replacement character
        /// rather than throwing.
        /// </summary>
        public String BuildingAlpha
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 311, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Four bytes at 313..316 hold two UTF-16 characters.
        /// </summary>
        public String BuildingAlphaArabic
        {
            get
            {
                byte[] tmp = new byte[4];

                Array.Copy(buffer, 313, tmp, 0, 4);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String RoadNo
        {
            get
            {
                byte[] tmp = new byte[4];

                Array.Copy(buffer, 317, tmp, 0, 4);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String RoadName
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 321, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 128 bytes at 385..512 decode to at most 64 UTF-16 characters, matching the 64-byte
        /// RoadName before it.
        /// </summary>
        public String RoadNameArabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 385, tmp, 0, 128);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String BlockNo
        {
            get
            {
                byte[] tmp = new byte[4];

                Array.Copy(buffer, 513, tmp, 0, 4);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String BlockName
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 517, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Same layout as RoadNameArabic: 128 bytes at 581..708.
        /// </summary>
        public String BlockNameArabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 581, tmp, 0, 128);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        /// <summary>
        /// The last 2 bytes of the buffer, 709..710.
        /// </summary>
        public String GovernorateNo
        {
            get
            {
                byte[] tmp = new byte[2];

                Array.Copy(buffer, 709, tmp, 0, 2);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }
    }
}
