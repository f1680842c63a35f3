using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;
using log4net.Config;
using System;
using System.Reflection;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Holds the same fixed-layout field map as CPR11, plus settable properties that callers fill
    /// with decoded values.
    /// </summary>
    class CPR1 : BIDMemoryMap
    {
        /// <summary>
        /// Must cover the largest offset plus length read by the accessors below.
        /// </summary>
        const int CPR_SIZE = 426;

        #region Public Const Value

        /**********************************
        * SELRODEX Applet Command
        ***********************************/
        public const string SELECT_EF = "00A40000027001";
        public const string EF_ID = "7001";

        /// <summary>
        /// Written with spaces between bytes, unlike the other commands, so any code that sends it
        /// has to strip the spaces first.
        /// </summary>
        public const string SELECT_SELRODEX_APPLET = "00A404000C A0 00 00 00 18 40 00 00 01 63 42 00";

        /// <summary>
        /// SELECT commands take the file identifier in their last four hex digits; here that is
        /// 3F00, the master file.
        /// </summary>
        public const string SELECT_MF = "00a40004023f00";

        public const string SELECT_EF_DIR = "00A40200022F00";

        public const string SELECT_CPR_DF = "00A40000027000";

        public const string SELRODEX_APPLET = "A00000001840000001634200";

        public const string MF_ID = "3F00";

        public const string EF_DIR_ID = "2F00";

        public const string CPR_DF_ID = "7000";
        #endregion

        public CPR1()
        {
            // Buffer size is tied to EFSize so a read of the whole file fits exactly.
            EFSize = CPR_SIZE;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region  Accessors
        /// <summary>
        /// These auto-properties are not backed by the buffer; they hold null until set by a
        /// caller.
        /// </summary>
        public string cprNumber
        {
            get; set;
        }
        public string docNumber
        {
            get; set;
        }
        public string englishFirstName
        {
            get; set;
        }
        public string englishMiddleName1
        {
            get; set;
        }
        public string englishMiddleName2
        {
            get; set;
        }
        public string englishMiddleName3
        {
            get; set;
        }
        public string englishMiddleName4
        {
            get; set;
        }
        public string englishLastName
        {
            get; set;
        }
        public string arabicFirstName
        {
            get; set;
        }
        public string arabicMiddleName1
        {
            get; set;
        }
        public string arabicMiddleName2
        {
            get; set;
        }
        public string arabicMiddleName3
        {
            get; set;
        }
        public string arabicMiddleName4
        {
            get; set;
        }
        public string arabicLastName
        {
            get; set;
        }
        public string sex
        {
            get; set;
        }
        public string dateOfBirth
        {
            get; set;
        }
        public string cardExpiryDate
        {
            get; set;
        }
        public string cardIssueDate
        {
            get; set;
        }
        public string issuingAuthority
        {
            get; set;
        }
        public string nationalityCode
        {
            get; set;
        }
        public string nationalityIcaoCode
        {
            get; set;
        }
        public string disabilityMainCode
        {
            get; set;
        }
        public string nationalityArabicLabel
        {
            get; set;
        }
        public string nationalityEnglishLabel
        {
            get; set;
        }
        public string disabilityCode
        {
            get; set;
        }
        public string noFingerReason1
        {
            get; set;
        }
        public string noFingerReason2
        {
            get; set;
        }
        public string FirstNameArabic
        {
            get
            {
                // Destination has 64 bytes but only ARABIC_FIRST_NAME_LENGTH bytes are copied; the
                // rest stays zero and is stripped after decoding.
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_LAST_NAME_LENGTH, data, 0, Constant.ARABIC_FIRST_NAME_LENGTH);
                // Decoded as UTF-8 because the Arabic text takes more than one byte per character.
                string tmp = Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
                log.DebugFormat("ENG Name trimed=[{0}]", tmp);
                return tmp;
            }
        }

        public string LastNameArabic
        {
            get
            {
                byte[] data = new byte[64];
                // Offset covers the CPR number, all English names and the Arabic first and middle
                // names.
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH + Constant.ARABIC_MIDDLE_NAME_3_LENGTH + Constant.ARABIC_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH + Constant.ENG_LAST_NAME_LENGTH, data, 0, Constant.ARABIC_FIRST_NAME_LENGTH);

                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName1Arabic
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH, data, 0, Constant.ARABIC_MIDDLE_NAME_1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName2Arabic
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH, data, 0, Constant.ARABIC_MIDDLE_NAME_2_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName3Arabic
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH, data, 0, Constant.ARABIC_MIDDLE_NAME_3_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName4Arabic
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH + Constant.ARABIC_MIDDLE_NAME_3_LENGTH, data, 0, Constant.ARABIC_MIDDLE_NAME_4_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string BloodGroup
        {
            get
            {
                // Three bytes taken directly after the date of birth.
                byte[] data = new byte[3];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH + Constant.ARABIC_MIDDLE_NAME_3_LENGTH + Constant.ARABIC_MIDDLE_NAME_4_LENGTH +
                    Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_LAST_NAME_LENGTH + Constant.GENDER_LENGTH + Constant.DATE_OF_BIRTH_LENGTH, data, 0, 3);

                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string CPRNO
        {
            get
            {
                byte[] data = new byte[Constant.CprNo_LENGTH];
                // The holder number starts at byte zero of the file.
                Array.Copy(buffer, 0, data, 0, Constant.CprNo_LENGTH);
                var tmp = Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
                // Left-pads with zeros so the result always has CprNo_LENGTH characters when it is
                // shorter.
                if (tmp.Length < Constant.CprNo_LENGTH)
                    tmp = tmp.PadLeft(Constant.CprNo_LENGTH, '0');

                return tmp;
            }
        }

        public string DateOfBirth
        {
            get
            {
                byte[] data = new byte[Constant.DATE_OF_BIRTH_LENGTH];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH + Constant.ARABIC_MIDDLE_NAME_3_LENGTH + Constant.ARABIC_MIDDLE_NAME_4_LENGTH +
                    Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_LAST_NAME_LENGTH + Constant.GENDER_LENGTH, data, 0, Constant.DATE_OF_BIRTH_LENGTH);

                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string FirstNameEnglish
        {
            get
            {
                byte[] data = new byte[Constant.ENG_FIRST_NAME_LENGTH];
                // English first name begins right after the CPR number.
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH, data, 0, Constant.ENG_FIRST_NAME_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string LastNameEnglish
        {
            get
            {
                byte[] data = new byte[Constant.ENG_LAST_NAME_LENGTH];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH, data, 0, Constant.ENG_LAST_NAME_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName1English
        {
            get
            {
                byte[] data = new byte[Constant.ENG_MIDDLE_NAME_1_LENGTH];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH, data, 0, Constant.ENG_MIDDLE_NAME_1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName2English
        {
            get
            {
                byte[] data = new byte[Constant.ENG_MIDDLE_NAME_2_LENGTH];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH, data, 0, Constant.ENG_MIDDLE_NAME_2_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName3English
        {
            get
            {
                byte[] data = new byte[Constant.ENG_MIDDLE_NAME_3_LENGTH];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH, data, 0, Constant.ENG_MIDDLE_NAME_3_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName4English
        {
            get
            {
                byte[] data = new byte[Constant.ENG_MIDDLE_NAME_4_LENGTH];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH, data, 0, Constant.ENG_MIDDLE_NAME_4_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string Gender
        {
            get
            {
                byte[] data = new byte[Constant.GENDER_LENGTH];
                // Gender follows the last Arabic name; the date of birth comes right after it.
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH + Constant.ARABIC_MIDDLE_NAME_3_LENGTH + Constant.ARABIC_MIDDLE_NAME_4_LENGTH +
                    Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_LAST_NAME_LENGTH, data, 0, Constant.GENDER_LENGTH);

                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        #endregion

        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
