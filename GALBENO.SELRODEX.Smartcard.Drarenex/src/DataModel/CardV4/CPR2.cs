/*
 * Reads a 36-byte record as an 8-byte expiry date at 0, an 8-byte issue date at 8 and a 20-byte
 * authority name at 16, ending exactly at byte 35. Values are UTF-8 text trimmed of whitespace at
 * both ends. NUL characters are not removed, and dates are not parsed.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    public class CPR2 : BIDMemoryMap
    {
        private const int CPR2_SIZE = 36;
        
        private const string SELECT_EF = "00A4020C020002"; 

        public CPR2()
        {
            EFSize = CPR2_SIZE;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }
      
        /// <summary>
        /// Card Expiry Date
        /// </summary>
        public string CardExpiryDate
        {
            get
            {
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 0, strNo, 0, 8); 
                return Encoding.UTF8.GetString(strNo).Trim(); 
            }
        }

        /// <summary>
        /// Card Issue Date
        /// </summary>
        public string CardIssueDate
        {
            get
            {
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 8, strNo, 0, 8); 
                return Encoding.UTF8.GetString(strNo).Trim(); 
            }
        }

        /// <summary>
        /// Issuing Authority
        /// </summary>
        public string IssuingAuthority
        {
            get
            {
                byte[] strIssuingNo = new byte[20];
                // 16 + 20 = 36, so this slice runs to the last byte of the buffer.
                Array.Copy(buffer, 16, strIssuingNo, 0, 20); 
                return Encoding.UTF8.GetString(strIssuingNo).Trim();
               
            }
        }
    }
}
