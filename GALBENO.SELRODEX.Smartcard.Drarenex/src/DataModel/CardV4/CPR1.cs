/*
 * Decodes a 597-byte personal record into name, identity and birth fields, each a fixed slice of
 * the inherited buffer. The layout is contiguous. A 9-byte number comes first, then six 32-byte
 * English names (first, four middle, last) from 9 to 200, then six 64-byte Arabic names in the
 * same order from 201 to 584. Gender sits at 585, an 8-byte birth date at 586 and a 3-byte blood
 * group at 594. Every getter decodes UTF-8, trims trailing whitespace and removes NUL characters;
 * only CPRNO adds padding.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    class CPR1: BIDMemoryMap
    {
        private const int CPR_SIZE = 597;
        
        /// <summary>
        /// Public, unlike the private select constants of the other record classes. P2 00 asks the
        /// card to return file control information, where the others send 0C.
        /// </summary>
        public const string SELECT_EF = "00a40200020001"; 

        /// <summary>
        /// Buffer length equals CPR_SIZE, which is exactly the end of the blood group field (594 +
        /// 3).
        /// </summary>
        public CPR1()
        {
            EFSize = CPR_SIZE;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// First Name Arabic
        /// </summary>
        public string FirstNameArabic
        {
            get
            {
                byte[] strNo = new byte[64];
                // Arabic names start where the English last name ends (169 + 32 = 201) and use
                // 64-byte slots, double the English width.
                Array.Copy(buffer, 201, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Last Name Arabic
        /// </summary>
        public string LastNameArabic
        {
            get
            {
                byte[] strNo = new byte[64];
                // Sixth 64-byte Arabic slot: 201 + 5 × 64 = 521, ending at 584 just before the
                // gender byte.
                Array.Copy(buffer, 521, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 1 Arabic
        /// </summary>
        public string MiddleName1Arabic
        {
            get
            {
                byte[] strNo = new byte[64];
                // 201 + 64 = 265.
                Array.Copy(buffer, 265, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 2 Arabic
        /// </summary>
        public string MiddleName2Arabic
        {
            get
            {
                byte[] strNo = new byte[64];
                // 201 + 2 × 64 = 329.
                Array.Copy(buffer, 329, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 3 Arabic
        /// </summary>
        public string MiddleName3Arabic
        {
            get
            {
                byte[] strNo = new byte[64];
                // 201 + 3 × 64 = 393.
                Array.Copy(buffer, 393, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 4 Arabic
        /// </summary>
        public string MiddleName4Arabic
        {
            get
            {
                byte[] strNo = new byte[64];
                // 201 + 4 × 64 = 457.
                Array.Copy(buffer, 457, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Blood Group
        /// </summary>
        public string BloodGroup
        {
            get
            {
                byte[] strNo = new byte[3];
                // Last three bytes of the record, 594–596.
                Array.Copy(buffer, 594, strNo, 0, 3);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// CPR No
        /// </summary>
        public string CPRNO
        {
            get
            {
                byte[] strNo = new byte[9];
                Array.Copy(buffer, 0, strNo, 0, 9);
                string cprNumber = Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
                // Pads on the left with '0' to nine characters only when the decoded text is
                // shorter. For example, stored digits 12345 followed by four NULs decode to
                // "12345" and become "000012345". A nine-character value is returned unchanged.
                if(cprNumber.Length<9)
                {
                    cprNumber = cprNumber.PadLeft(9,'0');
                }
                return cprNumber;
            }
        }

        /// <summary>
        /// Date Of Birth
        /// </summary>
        public string DateOfBirth
        {
            get
            {
                // Bytes 586–593, between gender and blood group; returned as stored, not parsed.
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 586, strNo, 0, 8);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// First Name English
        /// </summary>
        public string FirstNameEnglish
        {
            get
            {
                byte[] strNo = new byte[32]; 
                // English names use 32-byte slots starting right after the 9-byte number.
                Array.Copy(buffer, 9, strNo, 0, 32); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Last Name English
        /// </summary>
        public string LastNameEnglish
        {
            get
            {
                byte[] strNo = new byte[32]; 
                // Sixth English slot: 9 + 5 × 32 = 169.
                Array.Copy(buffer, 169, strNo, 0, 32);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 1 English
        /// </summary>
        public string MiddleName1English
        {
            get
            {
                byte[] strNo = new byte[32]; 
                // 9 + 32 = 41.
                Array.Copy(buffer, 41, strNo, 0, 32);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 2 English
        /// </summary>
        public string MiddleName2English
        {
            get
            {
                byte[] strNo = new byte[32]; 
                // 9 + 2 × 32 = 73.
                Array.Copy(buffer, 73, strNo, 0, 32);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 3 English
        /// </summary>
        public string MiddleName3English
        {
            get
            {
                byte[] strNo = new byte[32]; 
                // 9 + 3 × 32 = 105.
                Array.Copy(buffer, 105, strNo, 0, 32);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Middle Name 4 English
        /// </summary>
        public string MiddleName4English
        {
            get
            {
                byte[] strNo = new byte[32]; 
                // 9 + 4 × 32 = 137.
                Array.Copy(buffer, 137, strNo, 0, 32); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Gender
        /// </summary>
        public string Gender
        {
            get
            {
                byte[] strNo = new byte[1];
                // Single byte at 585, directly after the Arabic last name.
                Array.Copy(buffer, 585, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }
    }
}
