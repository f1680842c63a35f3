/*
 * Defines GDNPR, which holds only an applet SELECT string and a directory SELECT string, and three
 * BIDMemoryMap classes for nationality, passport and visa data. Each of the three sets a fixed
 * EFSize and an EF SELECT string in its constructor. Their getters cut fixed slices from buffer
 * and decode them as UTF-8. They call Trim, which removes whitespace at both ends but leaves NUL
 * bytes in place.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    public class GDNPR
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
        /// <summary>
        /// Differs from the CPR and GDT directory selects only in its last two bytes.
        /// </summary>
        public const string SELECT_GDNPR_DF = "00A4000C020301";

        public GDNPR()
        {
        }
    }

    class GDNPR1 : BIDMemoryMap
    {
        /// <summary>
        /// Same string as the EF selects in CPR1 and GDT2. With P1 02, ISO 7816-4 selects an EF
        /// under the current DF, so which file this reaches depends on the directory selected
        /// before it.
        /// </summary>
        private const string SELECT_EF = "00A4020C020001";

        public GDNPR1()
        {
            // 6 bytes: nationality at 0 to 2 and country of birth at 3 to 5.
            EFSize = 6;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        /*GDNPR_Nationality_Information*/
        public string Nationality
        {
            get
            {
                byte[] b = new byte[3];
                Array.Copy(buffer, 0, b, 0, 3);
                // Trim keeps NULs, so a zero-filled field returns three NUL characters rather than
                // an empty string.
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string CountryOfBirth
        {
            get
            {
                byte[] b = new byte[3];
                Array.Copy(buffer, 3, b, 0, 3);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
    }

    class GDNPR2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020002";

        public GDNPR2()
        {
            // 47 = passport number 28 + type 1 + sequence 2 + issue date 8 + expiry date 8.
            EFSize = 47;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        /*GDNPR_Passport_Information*/
        public string PassportNo
        {
            get
            {
                byte[] b = new byte[28];
                Array.Copy(buffer, 0, b, 0, 28);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string PassportType
        {
            get
            {
                byte[] b = new byte[1];
                Array.Copy(buffer, 28, b, 0, 1);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string PassportSequnceNo
        {
            get
            {
                byte[] b = new byte[2];
                Array.Copy(buffer, 29, b, 0, 2);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string IssueDate
        {
            get
            {
                byte[] b = new byte[8];
                Array.Copy(buffer, 31, b, 0, 8);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string ExpiryDate
        {
            get
            {
                byte[] b = new byte[8];
                Array.Copy(buffer, 39, b, 0, 8);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
    }

    class GDNPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

        public GDNPR3()
        {
            // 33 = visa number 7 + visa expiry 8 + visa type 2 + permit number 7 + permit expiry 8
            // + resident type 1.
            EFSize = 33;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        /*GDNPR_Visa_Information*/
        public string VisaNo
        {
            get
            {
                byte[] b = new byte[7];
                Array.Copy(buffer, 0, b, 0, 7);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string VisaExpiryDate
        {
            get
            {
                byte[] b = new byte[8];
                Array.Copy(buffer, 7, b, 0, 8);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string VisaType
        {
            get
            {
                byte[] b = new byte[2];
                Array.Copy(buffer, 15, b, 0, 2);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }

        public string ResidentPermitNo
        {
            get
            {
                byte[] b = new byte[7];
                Array.Copy(buffer, 17, b, 0, 7);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string ResidentPermitExpiryDate
        {
            get
            {
                byte[] b = new byte[8];
                Array.Copy(buffer, 24, b, 0, 8);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string TypeOfResident
        {
            get
            {
                byte[] b = new byte[1];
                // This is the last byte of the 33-byte file.
                Array.Copy(buffer, 32, b, 0, 1);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
    }
}
