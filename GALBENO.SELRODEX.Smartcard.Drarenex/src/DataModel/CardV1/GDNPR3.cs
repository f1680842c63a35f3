/*
 * Decodes visa and residence-permit fields from a 39-byte buffer: VisaNo 6..12, VisaExpiryDate
 * 13..20, VisaType 21..22, ResidentPermitNo 23..29, ResidentPermitExpiryDate 30..37, and
 * TypeOfResident 38, the last byte. Fields are UTF-8 with NULs trimmed from both ends. No getter
 * reads bytes 0..5; the six fields fill the remaining 33 bytes.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    class GDNPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "80A40804020003";

        public GDNPR3()
        {
            // 39 = 6 + 33, where 33 is the sum of the widths 7 + 8 + 2 + 7 + 8 + 1 after the
            // 6-byte lead-in.
            EFSize = 39;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public String VisaNo
        {
            get
            {
                byte[] tmp = new byte[7];

                Array.Copy(buffer, 6, tmp, 0, 7);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String VisaExpiryDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 13, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String VisaType
        {
            get
            {
                byte[] tmp = new byte[2];

                Array.Copy(buffer, 21, tmp, 0, 2);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        
        public String ResidentPermitNo
        {
            get
            {
                byte[] tmp = new byte[7];

                Array.Copy(buffer, 23, tmp, 0, 7);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String ResidentPermitExpiryDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 30, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }


        /// <summary>
        /// A single byte; a NUL yields an empty string.
        /// </summary>
        public String TypeOfResident
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 38, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }
    }
}
