/*
 * Decodes passport fields from a 53-byte buffer, starting at byte 6: number 6..33, type 34,
 * sequence 35..36, issue date 37..44, and expiry date 45..52, the last byte. Each getter returns
 * UTF-8 text with NULs trimmed from both ends and does no parsing.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    class GDNPR2 : BIDMemoryMap
    {
        private const String SELECT_EF = "80A40804020002";

        public GDNPR2()
        {
            EFSize = 53;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// 28 bytes. Only NULs are trimmed, so any space padding inside the slot stays in the
        /// result.
        /// </summary>
        public String PassportNo
        {
            get
            {
                byte[] tmp = new byte[28];

                Array.Copy(buffer, 6, tmp, 0, 28);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String PassportType
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 34, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String PassportSequnceNo
        {
            get
            {
                byte[] tmp = new byte[2];

                Array.Copy(buffer, 35, tmp, 0, 2);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Dates stay as 8 raw characters; no date conversion happens here.
        /// </summary>
        public String IssueDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 37, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String ExpiryDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 45, tmp, 0, 8);
               
                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }
    }
}
