/*
 * Decodes a 47-byte record as five fields laid end to end: passport number 0–27, type 28, sequence
 * 29–30, and two 8-byte dates at 31 and 39. Each value is UTF-8 text with whitespace trimmed from
 * both ends. The dates are returned as stored, not parsed, so callers handle the YYYYMMDD form
 * themselves.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    class GDNPR2:BIDMemoryMap
    {
        /// <summary>
        /// Select command for file identifier 0002 under the current DF.
        /// </summary>
        private const string SELECT_EF = "00A4020C020002";
        

        public GDNPR2()
        {
            EFSize = 47;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// Passport No 28 Chars
        /// </summary>
        public string PassportNo
        {
            get
            {
                byte[] strNo = new byte[28];
                Array.Copy(buffer, 0, strNo, 0, 28);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Passport Type 1 Char
        /// </summary>
        public string PassportType
        {
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 28, strNo, 0, 1);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Passport Sequnce No 2 Chars
        /// </summary>
        public string PassportSequnceNo
        {
            get
            {
                byte[] strNo = new byte[2];
                Array.Copy(buffer, 29, strNo, 0, 2);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Issue Date YYYYMMDD 8 Chars
        /// </summary>
        public string IssueDate
        {
            get
            {
                // Raw digits, not converted to a date type; 31 + 8 = 39 is where ExpiryDate
                // begins.
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 31, strNo, 0, 8);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Expiry Date YYYYMMDD 8 Chars
        /// </summary>
        public string ExpiryDate
        {
            get
            {
                // 39 + 8 = 47, so this slice ends at the last byte of the buffer.
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 39, strNo, 0, 8);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }
    }
}
