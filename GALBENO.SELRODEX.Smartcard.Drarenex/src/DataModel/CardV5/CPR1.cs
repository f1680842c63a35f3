/*
 * Decodes a 597-byte personal-data elementary file into identity fields. These are a nine-byte
 * number, six 32-byte Latin name parts and six 64-byte Arabic name parts, followed by gender, date
 * of birth and blood group. The fields are packed with no gaps from 0 to 596, so EFSize must stay
 * at least 597 or the BloodGroup copy throws. Each getter decodes its slice as UTF-8, trims
 * trailing whitespace and then deletes every NUL. Only CPRNO adds left zero padding.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    internal class CPR1 : BIDMemoryMap
    {
        private const int CPR_SIZE = 597;
        public const string SELECT_EF = "00a40200020001";
        public CPR1()
        {
            EFSize = CPR_SIZE;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = CPR1.SELECT_EF;
        }

        public string FirstNameArabic
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 201, bytes, 0, 64);
                // The Arabic name parts start at 201, right after LastNameEnglish, and follow the
                // Latin order: first, four middle names, then last. Each part is 64 bytes, twice
                // the Latin width, to fit two-byte Arabic characters.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string LastNameArabic
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 521, bytes, 0, 64);
                // Covers offsets 521 to 584 and ends where the one-byte Gender at 585 begins.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName1Arabic
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 265, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName2Arabic
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 329, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName3Arabic
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 393, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName4Arabic
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 457, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BloodGroup
        {
            get
            {
                byte[] bytes = new byte[3];
                Array.Copy(this.buffer, 594, bytes, 0, 3);
                // The last three bytes of the file, 594 to 596.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string CPRNO
        {
            get
            {
                byte[] bytes = new byte[9];
                Array.Copy(this.buffer, 0, bytes, 0, 9);
                // For example, 12345 followed by four NULs strips to "12345" and then pads to
                // "000012345"; an all-zero field becomes "000000000".
                string str = Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
                // Nine bytes decode to at most nine characters, so after padding the result is
                // exactly nine long.
                if (str.Length < 9)
                {
                    str = str.PadLeft(9, '0');
                }
                return str;
            }
        }

        public string DateOfBirth
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 586, bytes, 0, 8);
                // Eight bytes at 586 to 593, returned as stored text with no date parsing.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string FirstNameEnglish
        {
            get
            {
                byte[] bytes = new byte[32];
                // The Latin names fill 9 to 200 in 32-byte steps: first at 9, the middle names at
                // 41, 73, 105 and 137, and last at 169.
                Array.Copy(this.buffer, 9, bytes, 0, 32);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string LastNameEnglish
        {
            get
            {
                byte[] bytes = new byte[32];
                Array.Copy(this.buffer, 169, bytes, 0, 32);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName1English
        {
            get
            {
                byte[] bytes = new byte[32];
                Array.Copy(this.buffer, 41, bytes, 0, 32);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName2English
        {
            get
            {
                byte[] bytes = new byte[32];
                Array.Copy(this.buffer, 73, bytes, 0, 32);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName3English
        {
            get
            {
                byte[] bytes = new byte[32];
                Array.Copy(this.buffer, 105, bytes, 0, 32);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string MiddleName4English
        {
            get
            {
                byte[] bytes = new byte[32];
                Array.Copy(this.buffer, 137, bytes, 0, 32);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string Gender
        {
            get
            {
                byte[] bytes = new byte[1];
                // A single byte above 0x7F is not valid UTF-8 on its own and decodes to U+FFFD.
                Array.Copy(this.buffer, 585, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }
    }
}
