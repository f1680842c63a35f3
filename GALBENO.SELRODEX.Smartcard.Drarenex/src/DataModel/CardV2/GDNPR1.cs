/*
 * Maps a 66-byte record into four string fields at offsets 0, 3, 23 and 63, which together fill it
 * exactly. Each getter copies its slice, decodes UTF-8 and applies Trim, which removes whitespace
 * at both ends but leaves any NUL characters in place.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    class GDNPR1:BIDMemoryMap
    {
        /// <summary>
        /// Same SELECT bytes as GDT2. With P1 02 the identifier 0001 is resolved under the current
        /// DF, so the file read depends on which DF was selected before this command.
        /// </summary>
        private const string SELECT_EF = "00A4020C020001";
        
        public GDNPR1()
        {
            EFSize = 66;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// Nationality 3 Chars
        /// </summary>
        public string Nationality
        {
            get
            {
                byte[] strNo = new byte[3];
                Array.Copy(buffer, 0, strNo, 0, 3);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Place Of Birth English 20 Chars
        /// </summary>
        public string PlaceOfBirth
        {
            get
            {
                byte[] strNo = new byte[20];
                Array.Copy(buffer, 3, strNo, 0, 20);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Place Of Birth Arabic 40 Chars
        /// </summary>
        public string ArabicPlaceOfBirth
        {
            get
            {
                // Bytes 23–62; in UTF-8 each Arabic letter takes two of these 40 bytes.
                byte[] strNo = new byte[40];
                Array.Copy(buffer, 23, strNo, 0, 40);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Country Of Birth 3 Chars
        /// </summary>
        public string CountryOfBirth
        {
            get
            {
                byte[] strNo = new byte[3];
                Array.Copy(buffer, 63, strNo, 0, 3);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }
    }
}
