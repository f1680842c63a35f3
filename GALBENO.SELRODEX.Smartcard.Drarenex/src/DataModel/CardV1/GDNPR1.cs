/*
 * Decodes nationality and birthplace fields from a 72-byte buffer: Nationality 6..8, PlaceOfBirth
 * 9..28, ArabicPlaceOfBirth 29..68, and CountryOfBirth 69..71, the last byte. All four are UTF-8
 * with NULs trimmed from both ends; the Arabic field is not decoded as UTF-16 the way CPR1's
 * Arabic names are.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    class GDNPR1 : BIDMemoryMap
    {
        private const String SELECT_EF = "80A40804020001";

        public GDNPR1()
        {
            EFSize = 72;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public String Nationality
        { 
            get
            {
                byte[] tmp = new byte[3];

                Array.Copy(buffer, 6, tmp, 0, 3);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String PlaceOfBirth
        {
            get
            {
                byte[] tmp = new byte[20];

                Array.Copy(buffer, 9, tmp, 0, 20);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 40 bytes, twice the 20 of PlaceOfBirth. A UTF-8 character split at byte 68 decodes to
        /// the replacement character.
        /// </summary>
        public String ArabicPlaceOfBirth
        {
            get
            {
                byte[] tmp = new byte[40];

                Array.Copy(buffer, 29, tmp, 0, 40);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        public String CountryOfBirth
        {
            get
            {
                byte[] tmp = new byte[3];

                Array.Copy(buffer, 69, tmp, 0, 3);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }
    }
}
