/*
 * Decodes visa and permit fields from a 44-byte buffer. It uses the same select command as the
 * CardV5 GDNPR3 but a longer layout: ResidentPermitNo widens to 8 bytes, a
 * ResidentPermitIssuanceDate field is inserted, and TypeOfResident widens to 3 bytes. Values are
 * UTF-8 trimmed of white space only, so NUL padding remains.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    class GDNPR3Updated : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

        public GDNPR3Updated()
        {
            // 44 = 7 + 8 + 2 + 8 + 8 + 8 + 3, with fields packed from byte 0 to byte 43.
            EFSize = 44;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public String VisaNo
        {
            get
            {
                byte[] tmp = new byte[7];

                Array.Copy(buffer, 0, tmp, 0, 7);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        public String VisaExpiryDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 7, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        public String VisaType
        {
            get
            {
                byte[] tmp = new byte[2];

                Array.Copy(buffer, 15, tmp, 0, 2);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        /// <summary>
        /// Eight bytes at 17..24, one more than in GDNPR3, which shifts every later field.
        /// </summary>
        public String ResidentPermitNo
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 17, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        /// <summary>
        /// A new 8-byte field at 25..32; ResidentPermitExpiryDate follows at 33.
        /// </summary>
        public String ResidentPermitIssuanceDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 25, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        public String ResidentPermitExpiryDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 33, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        /// <summary>
        /// Three bytes at 41..43, the end of the buffer.
        /// </summary>
        public String TypeOfResident
        {
            get
            {
                byte[] tmp = new byte[3];

                Array.Copy(buffer, 41, tmp, 0, 3);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }
    }
}
