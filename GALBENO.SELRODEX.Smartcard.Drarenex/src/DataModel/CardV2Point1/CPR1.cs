/*
 * Maps the 597-byte personal-data file, with fields laid end to end: a 9-character ID number, six
 * 32-byte English name parts, six 64-byte Arabic name parts, a 1-byte gender, an 8-character birth
 * date and a 3-byte blood group. Each getter copies its fixed slice from buffer and decodes it as
 * UTF-8 on every call, so values reflect whatever buffer holds at that moment.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    internal class CPR1:BIDMemoryMap
    {
        /// <summary>
        /// Sum of all fields: 9 + 6×32 + 6×64 + 1 + 8 + 3 = 597, ending with BloodGroup at 594–596.
        /// </summary>
        const int CPR_SIZE = 597;
        public const string SELECT_EF = "00A4020C020001";
        

        /// <summary>
        /// buffer starts as 597 zero bytes, so getters return empty strings before parsing.
        /// parseBytes(byte[]) stores an input only if it is exactly 597 bytes long; otherwise it
        /// sets buffer to null, after which every getter throws in Array.Copy.
        /// </summary>
        public CPR1()
        {
            EFSize = CPR_SIZE;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public string FirstNameArabic
        {
            get
            {
                // Arabic parts are 64 bytes, twice the English width, since Arabic letters take
                // two bytes each in UTF-8.
                byte[] FirstNameArabic = new byte[64];
                Array.Copy(buffer, 201, FirstNameArabic, 0, 64);
                // TrimEnd runs before the NUL characters are removed, so spaces that come before
                // NUL padding stay in the result; every text getter follows this pattern.
                return Encoding.UTF8.GetString(FirstNameArabic).TrimEnd().Replace("\0", "");
            }
        }

        public string LastNameArabic
        {
            get
            {
                byte[] LastNameArabic = new byte[64];
                Array.Copy(buffer, 521, LastNameArabic, 0, 64);
                return Encoding.UTF8.GetString(LastNameArabic).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName1Arabic
        {
            get
            {
                byte[] MiddleName1Arabic = new byte[64];
                Array.Copy(buffer, 265, MiddleName1Arabic, 0, 64);
                return Encoding.UTF8.GetString(MiddleName1Arabic).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName2Arabic
        {
            get
            {
                byte[] MiddleName2Arabic = new byte[64];
                Array.Copy(buffer, 329, MiddleName2Arabic, 0, 64);
                return Encoding.UTF8.GetString(MiddleName2Arabic).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName3Arabic
        {
            get
            {
                byte[] MiddleName3Arabic = new byte[64];
                Array.Copy(buffer, 393, MiddleName3Arabic, 0, 64);
                return Encoding.UTF8.GetString(MiddleName3Arabic).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName4Arabic
        {
            get
            {
                byte[] MiddleName4Arabic = new byte[64];
                Array.Copy(buffer, 457, MiddleName4Arabic, 0, 64);
                return Encoding.UTF8.GetString(MiddleName4Arabic).TrimEnd().Replace("\0", "");
            }
        }

        public string BloodGroup
        {
            get
            {
                byte[] BloodGroup = new byte[3];
                Array.Copy(buffer, 594, BloodGroup, 0, 3);
                return Encoding.UTF8.GetString(BloodGroup).TrimEnd().Replace("\0", "");
            }
        }

        public string CPRNO
        {
            get
            {
                byte[] CPRNO = new byte[9];
                Array.Copy(buffer, 0, CPRNO, 0, 9);
                string styleId = Encoding.UTF8.GetString(CPRNO).TrimEnd().Replace("\0", "");
                // A shorter number is left-padded with zeros, e.g. "1234567" becomes "001234567";
                // an all-NUL field becomes "000000000".
                if (styleId.Length < 9) { styleId = styleId.PadLeft(9, '0'); }
                return styleId;
            }
        }

        public string DateOfBirth
        {
            get
            {
                
                byte[] DateOfBirth = new byte[8];
                // The birth date sits between gender (585) and blood group (594), at 586–593.
                Array.Copy(buffer, 586, DateOfBirth, 0, 8);
                return Encoding.UTF8.GetString(DateOfBirth).TrimEnd().Replace("\0", "");
            }
           
        }

        public string FirstNameEnglish {
            get
            {
                byte[] FirstNameEnglish = new byte[32];
                // Offsets written as 009, 041, 073 and so on are decimal, since C# has no octal
                // literals.
                Array.Copy(buffer, 009, FirstNameEnglish, 0, 32);
                return Encoding.UTF8.GetString(FirstNameEnglish).TrimEnd().Replace("\0", "");
            }
        }

        public string LastNameEnglish {
            get
            {
                byte[] LastNameEnglish = new byte[32];
                Array.Copy(buffer, 169, LastNameEnglish, 0, 32);
                return Encoding.UTF8.GetString(LastNameEnglish).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName1English {
            get
            {
                byte[] MiddleName1English = new byte[32];
                Array.Copy(buffer, 041, MiddleName1English, 0, 32);
                return Encoding.UTF8.GetString(MiddleName1English).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName2English
        {
            get
            {
                byte[] MiddleName2English = new byte[32];
                Array.Copy(buffer, 073, MiddleName2English, 0, 32);
                return Encoding.UTF8.GetString(MiddleName2English).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName3English
        {
            get
            {
                byte[] MiddleName3English = new byte[32];
                Array.Copy(buffer, 105, MiddleName3English, 0, 32);
                return Encoding.UTF8.GetString(MiddleName3English).TrimEnd().Replace("\0", "");
            }
        }

        public string MiddleName4English {
            get
            {
                byte[] MiddleName4English = new byte[32];
                Array.Copy(buffer, 137, MiddleName4English, 0, 32);
                return Encoding.UTF8.GetString(MiddleName4English).TrimEnd().Replace("\0", "");
            }
        }

        public string Gender
        {
            get
            {
                byte[] Gender = new byte[1];
                Array.Copy(buffer, 585, Gender, 0, 1);
                return Encoding.UTF8.GetString(Gender).TrimEnd().Replace("\0", "");
            }
        }
    }
}
