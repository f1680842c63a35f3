using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;
using log4net.Config;
using System;
using System.Reflection;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the fixed-layout personal data file of the card: each field sits at a fixed byte offset
    /// found by adding the lengths of the fields before it, so every accessor depends on the
    /// Constant lengths and their order.
    /// </summary>
    class CPR11 : BIDMemoryMap
    {
        /// <summary>
        /// Bytes read from the elementary file into the buffer; every offset plus length used below
        /// has to stay within this size or Array.Copy throws.
        /// </summary>
        const int CPR_SIZE = 426;

        /// <summary>
        /// ISO 7816 SELECT command as a hex string; the last four hex digits are the file
        /// identifier 7001.
        /// </summary>
        public const string SELECT_EF = "00A40000027001";

        public CPR11()
        {
            // EFSize and buffer are set together so the buffer always matches the number of bytes
            // expected from the card.
            EFSize = CPR_SIZE;
            buffer = new byte[EFSize];
            // The base class uses this command to select the file before reading it into the
            // buffer.
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors

        public string FirstNameArabic
        {
            get
            {
                // The data array is larger than the copied length; the unused tail stays zero and
                // is removed by the Replace of "\0" below.
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH
                    + Constant.ENG_LAST_NAME_LENGTH, data, 0, Constant.ARABIC_FIRST_NAME_LENGTH);
                // TrimEnd runs before the zero bytes are removed, so trailing spaces that sit in
                // front of zero padding are kept.
                string tmp = Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
                // Logged at debug level so the decoded value can be checked against the card
                // contents.
                log.DebugFormat("ENG Name trimed=[{0}]", tmp);
                return tmp;
            }
        }

        public string LastNameArabic
        {
            get
            {
                // Offset is every name field before this one plus the CPR number; changing any of
                // those lengths moves this field.
                byte[] data = new byte[64];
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
                // Fixed at three bytes, read directly after the date of birth.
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
                // The holder number is the first field of the file, at offset zero.
                byte[] data = new byte[Constant.CprNo_LENGTH];
                Array.Copy(buffer, 0, data, 0, Constant.CprNo_LENGTH);
                var tmp = Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
                // Restores leading zeros when the stored number is shorter than the field, for
                // example "12345" with a length of 9 becomes "000012345".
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
                // English names follow the CPR number in the order first, middle 1 to 4, last.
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
                // Gender sits after all English and Arabic names, and the date of birth follows
                // it.
                Array.Copy(buffer, 0 + Constant.CprNo_LENGTH + Constant.ARABIC_FIRST_NAME_LENGTH + Constant.ARABIC_MIDDLE_NAME_1_LENGTH + Constant.ARABIC_MIDDLE_NAME_2_LENGTH + Constant.ARABIC_MIDDLE_NAME_3_LENGTH + Constant.ARABIC_MIDDLE_NAME_4_LENGTH +
                    Constant.ENG_FIRST_NAME_LENGTH + Constant.ENG_MIDDLE_NAME_1_LENGTH + Constant.ENG_MIDDLE_NAME_2_LENGTH + Constant.ENG_MIDDLE_NAME_3_LENGTH + Constant.ENG_MIDDLE_NAME_4_LENGTH + Constant.ENG_LAST_NAME_LENGTH + Constant.ARABIC_LAST_NAME_LENGTH, data, 0, Constant.GENDER_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        #endregion

        #region Private Function

        /// <summary>
        /// Declared static so one logger is shared by all instances of the class.
        /// </summary>
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
