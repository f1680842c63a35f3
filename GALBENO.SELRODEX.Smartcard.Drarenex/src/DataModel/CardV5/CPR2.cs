/*
 * Reads a 36-byte card-validity elementary file as three trimmed text fields: expiry date at 0,
 * issue date at 8 and issuing authority at 16 to 35. The expiry date is stored before the issue
 * date. Trim removes whitespace but keeps NULs, so zero padding after a short authority name stays
 * in the string.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    public class CPR2:BIDMemoryMap
    {
        private const int CPR2_SIZE = 36;
        private const string SELECT_EF = "00A4020C020002";        

        public CPR2 ()
        {
            this.EFSize = CPR2_SIZE;
            this.buffer = new byte[this.EFSize];
            this.SelectEFFileCommand = CPR2.SELECT_EF;
        }
        public string CardExpiryDate
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 0, bytes, 0, 8);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string CardIssueDate
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 8, bytes, 0, 8);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string IssuingAuthority
        {
            get
            {
                byte[] bytes = new byte[20];
                Array.Copy(this.buffer, 16, bytes, 0, 20);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }       
    }
}
