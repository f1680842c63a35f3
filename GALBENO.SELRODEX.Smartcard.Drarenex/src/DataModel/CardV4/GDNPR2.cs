/*
 * Reads a 47-byte elementary file of passport data as five back-to-back text fields: number at
 * 0-27, type at 28, sequence at 29-30, issue date at 31-38 and expiry date at 39-46. Every getter
 * decodes UTF-8 and calls Trim, which removes whitespace but leaves NUL padding in place.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    internal class GDNPR2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020002";

        public GDNPR2()
        {           
            // 47 is exactly where ExpiryDate ends (39 + 8).
            EFSize = 47;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = GDNPR2.SELECT_EF;
        }

        public string PassportNo
        {
            get
            {
                byte[] bytes = new byte[28];
                Array.Copy(this.buffer, 0, bytes, 0, 28);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string PassportType
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 28, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string PassportSequnceNo
        {
            get
            {
                byte[] bytes = new byte[2];
                Array.Copy(this.buffer, 29, bytes, 0, 2);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string IssueDate
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 31, bytes, 0, 8);
                // The eight bytes come back as stored text; no date parsing or checking happens
                // here.
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string ExpiryDate
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 39, bytes, 0, 8);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }
      
    }
}
