/*
 * Decodes fixed byte ranges of a 610-byte buffer into identity strings: a 9-character number,
 * English and Arabic name parts, gender, and birth and expiry dates. Each getter copies its slice
 * into a new array and decodes it on every call, so nothing is cached and the buffer is not
 * changed. While the buffer still holds the zeros it was allocated with, the getters return empty
 * strings and CprNumber returns "000000000".
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{    class CPR1 : BIDMemoryMap
    {
        /// <summary>
        /// Fields run contiguously from byte 8 to byte 609. CardExpiryDate starts at 602 and takes
        /// 8 bytes, ending on the last index of a 610-byte buffer.
        /// </summary>
        private const int CPR_SIZE = 610;
        private const String SELECT_EF = "80A40804020001";

        /// <summary>
        /// EFSize is set before the allocation because the buffer length is taken from it.
        /// </summary>
        public CPR1()
        {
            EFSize = CPR_SIZE;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

       
        /// <summary>
        /// The six Arabic name parts sit back to back in 64-byte UTF-16 slots from 209 to 592, in
        /// the order first, middle 1 to 4, then last.
        /// </summary>
        public String FirstNameArabic
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 209, tmp, 0, 64);

                // In UTF-16 a pair of 0x20 padding bytes decodes as '†' (U+2020), which is why
                // there is a second trim. Both trims act only on the ends, so a tail of NUL
                // followed by '†' keeps its NUL.
                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String LastNameArabic
        {
            get
            {
                byte[] tmp = new byte[64];

                // 529 + 64 = 593, which is where Gender begins.
                Array.Copy(buffer, 529, tmp, 0, 64);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String MiddleName1Arabic
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 273, tmp, 0, 64);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String MiddleName2Arabic
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 337, tmp, 0, 64);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String MiddleName3Arabic
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 401, tmp, 0, 64);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String MiddleName4Arabic
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 465, tmp, 0, 64);

                return UnicodeEncoding.Unicode.GetString(tmp).Trim('\0').Trim('†');
            }
        }

        public String BloodGroup
        {
            get
            {
                // This file holds no blood group: bytes 594 to 601 are the date of birth.
                return string.Empty;
            }
        }


        /// <summary>
        /// Takes nine UTF-8 bytes at 8..16, trims NULs, then left-pads with '0' back to 9
        /// characters.
        /// </summary>
        public String CprNumber
		{
            get
            {
                byte[] tmp = new byte[9];

                Array.Copy(buffer, 8, tmp, 0, 9);
                
                String temp = UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
                // Example: "1234567" plus two NULs trims to "1234567" and pads to "001234567". An
                // all-NUL field becomes "000000000".
                if (temp.Length < 9)
                {
                    temp = temp.PadLeft(9,'0');
                }
                
                return temp;
            }
        }

        /// <summary>
        /// Eight bytes at 594..601 are returned as text; no date parsing happens here.
        /// </summary>
        public String DateOfBirth
		{
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 594, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }


        /// <summary>
        /// English name parts are 32-byte UTF-8 slots from 17 to 208, in the order first, middle 1
        /// to 4, last. Only NULs are trimmed, so space padding stays.
        /// </summary>
        public String FirstNameEnglish
        {
            get
            {
                byte[] tmp = new byte[32];

                Array.Copy(buffer, 17, tmp, 0, 32);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String LastNameEnglish
        {
            get
            {
                byte[] tmp = new byte[32];

                Array.Copy(buffer, 177, tmp, 0, 32);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String MiddleName1English
        {
            get
            {
                byte[] tmp = new byte[32];

                Array.Copy(buffer, 49, tmp, 0, 32);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String MiddleName2English
        {
            get
            {
                byte[] tmp = new byte[32];

                Array.Copy(buffer, 81, tmp, 0, 32);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String MiddleName3English
        {
            get
            {
                byte[] tmp = new byte[32];

                Array.Copy(buffer, 113, tmp, 0, 32);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String MiddleName4English
        {
            get
            {
                byte[] tmp = new byte[32];

                Array.Copy(buffer, 145, tmp, 0, 32);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }


        /// <summary>
        /// One byte at 593; a NUL byte yields an empty string.
        /// </summary>
        public String Gender
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 593, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// The final 8 bytes, 602..609.
        /// </summary>
        public String CardExpiryDate
		{
            get
            {
                byte[] tmp = new byte[8];

                Array.Copy(buffer, 602, tmp, 0, 8);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }
    }
}
