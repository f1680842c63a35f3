/*
 * Exposes fields of fixed-size smartcard elementary files, each read into a byte buffer, by
 * reading them at fixed offsets. Each BIDMemoryMap subclass constructor sets EFSize, allocates
 * buffer at that size and stores a hex SELECT command in SelectEFFileCommand. The getters only
 * read buffer, so it must already hold the file's bytes before their results mean anything. Text
 * fields are copied into a fresh array, decoded as UTF-8 and stripped, while CPR3 returns raw byte
 * copies. CPR itself holds only an applet SELECT string and a directory SELECT string, and has no
 * state.
 */
using System;
using System.Text;
using GALBENO.SELRODEX.Smartcard.DataModel;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    class CPR : BIDMemoryMap
    {
        /// <summary>
        /// Hex-encoded ISO 7816-4 SELECT command; this exact string is also declared in GDNPR and
        /// GDT.
        /// </summary>
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
        /// <summary>
        /// Directory-level SELECT; it differs from the GDNPR and GDT directory selects only in its
        /// last two bytes.
        /// </summary>
        public const string SELECT_CPR_DF = "00A4000C020101";

        public CPR()
        {
        }
    }
    class CPR1 : BIDMemoryMap
    {

         /// <summary>
         /// 597 is exactly the sum of the fields below: the 9-byte number at 0, six 32-byte English
         /// names from 9 to 200, six 64-byte Arabic names from 201 to 584, gender at 585, date of
         /// birth from 586 to 593 and blood group from 594 to 596.
         /// </summary>
         private const int CPR_SIZE = 597;
         /// <summary>
         /// The EF SELECT strings of the file classes differ only in their last two bytes; CPR1
         /// uses 0001.
         /// </summary>
         private const string SELECT_EF = "00A4020C020001";

        public CPR1()
        {
            // EFSize must be set before buffer is allocated from it; every getter assumes buffer
            // is at least 597 bytes long, since Array.Copy throws when a slice runs past its end.
            EFSize = CPR_SIZE;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;          
        }

        /*Cpr_Name*/
        public string FirstNameArabic
        {
            get
            {
                // The slice is decoded as UTF-8; if it holds Arabic letters at two bytes each, 64
                // bytes fit 32 of them, and a letter cut off at byte 64 decodes to a replacement
                // character.
                byte[] b = new byte[64];
                Array.Copy(buffer, 201, b, 0, 64);
                // TrimEnd drops only whitespace at the very end, and NUL is not whitespace. With
                // NUL padding the trim therefore does nothing, and the Replace then removes every
                // NUL anywhere in the field. Spaces that sit before the NULs stay in the result.
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string LastNameArabic
        {
            get
            {
                byte[] b = new byte[64];
                // Offset 521 follows the four Arabic middle names (265 to 520), so the last name
                // is stored after them and not next to the first name.
                Array.Copy(buffer, 521, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName1Arabic
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 265, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName2Arabic
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 329, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName3Arabic
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 393, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName4Arabic
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 457, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string BloodGroup
        {
            get
            {
                byte[] b = new byte[3];
                // The blood group is the final 3 bytes, 594 to 596, ending exactly at CPR_SIZE.
                Array.Copy(buffer, 594, b, 0, 3);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        /*Cpr_Demographic*/
        public string CPRNO
        {
            get
            {
                byte[] b = new byte[9];
                // The number occupies bytes 0 to 8, the start of the file.
                Array.Copy(buffer, 0, b, 0, 9);
                string cpr = Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
                
                //This line below was added to handle an issue that CPR value is filled with 0s, not sure why
                if (cpr.Length < 9) cpr = cpr.PadLeft(9, '0');
                // Worked case: an all-zero field decodes to nine NULs, the Replace leaves an empty
                // string and the padding returns "000000000". A stored "1234" followed by NULs
                // becomes "000001234".
                return cpr;
            }
        }
        public string DateOfBirth
        {
            get
            {
                byte[] b = new byte[8];
                // Eight bytes, returned as text without being parsed into a date.
                Array.Copy(buffer, 586, b, 0, 8);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string FirstNameEnglish
        {
            get
            {
                byte[] b = new byte[32];
                // English names get 32 bytes each, half the size of the Arabic fields.
                Array.Copy(buffer, 9, b, 0, 32);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string LastNameEnglish
        {
            get
            {
                byte[] b = new byte[32];
                Array.Copy(buffer, 169, b, 0, 32);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName1English
        {
            get
            {
                byte[] b = new byte[32];
                Array.Copy(buffer, 41, b, 0, 32);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName2English
        {
            get
            {
                byte[] b = new byte[32];
                Array.Copy(buffer, 73, b, 0, 32);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName3English
        {
            get
            {
                byte[] b = new byte[32];
                Array.Copy(buffer, 105, b, 0, 32);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string MiddleName4English
        {
            get
            {
                byte[] b = new byte[32];
                Array.Copy(buffer, 137, b, 0, 32);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string Gender
        {
            get
            {
                byte[] b = new byte[1];
                // Gender is a single byte; a NUL or a space there yields an empty string.
                Array.Copy(buffer, 585, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
    }

    public class CPR2 : BIDMemoryMap
    {
        /// <summary>
        /// 36 = expiry date (0 to 7) + issue date (8 to 15) + issuing authority (16 to 35).
        /// </summary>
        private const int CPR2_SIZE = 36;
        private const string SELECT_EF = "00A4020C020002";

        public CPR2()
        {
            EFSize = CPR2_SIZE;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public string CardExpiryDate
        {
            get
            {
                byte[] b = new byte[8];
                Array.Copy(buffer, 0, b, 0, 8);
                // Unlike CPR1, these getters call Trim and never remove NULs, so a zero-filled
                // field comes back as a string of NUL characters rather than an empty one.
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string CardIssueDate
        {
            get
            {
                byte[] b = new byte[8];
                Array.Copy(buffer, 8, b, 0, 8);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string IssuingAuthority
        {
            get
            {
                byte[] b = new byte[20];
                Array.Copy(buffer, 16, b, 0, 20);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
    }

    class CPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";
        public CPR3()
        {
            // 6000 is the 4000-byte photo area followed by the 2000-byte signature area.
            EFSize = 6000;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public byte[] Photo
        {
            get
            {
                // A new array is returned on each call, so callers can change it without touching
                // buffer. Unused trailing bytes of the area are included as they are, so the
                // result is always exactly 4000 bytes.
                byte[] b = new byte[4000];
                Array.Copy(buffer, 0, b, 0, 4000);
                return b;
            }
        }
        public byte[] Signature
        {
            get
            {
                byte[] b = new byte[2000];
                // The signature starts where the photo area ends, at offset 4000.
                Array.Copy(buffer, 4000, b, 0, 2000);
                return b;
            }
        }
    }

    public class CPR5 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020005";

        public CPR5()
        {
            // 495 covers the fields from Email at 0 through GovernorateNo at 491 to 494, laid out
            // contiguously.
            EFSize = 495;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        /*CPR_ADDRESS_INFORMATION*/
        public string Email
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 0, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string ContactNo
        {
            get
            {
                byte[] b = new byte[12];
                Array.Copy(buffer, 64, b, 0, 12);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string ResidenceNo
        {
            get
            {
                byte[] b = new byte[12];
                Array.Copy(buffer, 76, b, 0, 12);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string FlatNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 88, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 92, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BuildingAlpha
        {
            get
            {
                byte[] b = new byte[1];
                Array.Copy(buffer, 96, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string BuildingAlphaArabic
        {
            get
            {
                // The array is 4 bytes but only 2 are copied, from offsets 97 and 98; the two zero
                // bytes left at the end decode to NULs that the Replace removes.
                byte[] b = new byte[4];
                Array.Copy(buffer, 97, b, 0, 2);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 99, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string RoadName
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 103, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string RoadNameArabic
        {
            get
            {
                byte[] b = new byte[128];
                // Arabic road and block names get 128 bytes, twice their 64-byte English fields.
                Array.Copy(buffer, 167, b, 0, 128);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BlockNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 295, b, 0, 4);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BlockName
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 299, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string BlockNameArabic
        {
            get
            {
                byte[] b = new byte[128];
                Array.Copy(buffer, 363, b, 0, 128);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string GovernorateNo
        {
            get
            {
                byte[] b = new byte[4];
                Array.Copy(buffer, 491, b, 0, 4);
                // GovernorateNo ends at byte 494, the last byte of the 495-byte file.
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
    }
}
