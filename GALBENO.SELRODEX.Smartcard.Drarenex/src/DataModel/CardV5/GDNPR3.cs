/*
 * Decodes the same six visa and permit fields as the CardV1 GDNPR3, with the same widths. The
 * differences are a 33-byte buffer that starts the fields at byte 0, and a different select
 * command. Each getter calls Trim() with no argument, which strips white space from both ends but
 * not NUL characters, so NUL padding stays in the result.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    class GDNPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

        public GDNPR3()
        {
            // 33 = 7 + 8 + 2 + 7 + 8 + 1, the six field widths packed from byte 0.
            EFSize = 33;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        public String VisaNo
        {
            get
            {
                byte[] tmp = new byte[7];

                Array.Copy(buffer, 0, tmp, 0, 7);

                // Example: "12345" followed by two NUL bytes returns "12345" plus two NUL
                // characters, while "12345" followed by two spaces returns "12345".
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

        public String ResidentPermitNo
        {
            get
            {
                byte[] tmp = new byte[7];

                Array.Copy(buffer, 17, tmp, 0, 7);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        public String ResidentPermitExpiryDate
        {
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 24, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        public String TypeOfResident
        {
            get
            {
                byte[] tmp = new byte[1];

                // Byte 32, the buffer's last byte.
                Array.Copy(buffer, 32, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }
    }
}
