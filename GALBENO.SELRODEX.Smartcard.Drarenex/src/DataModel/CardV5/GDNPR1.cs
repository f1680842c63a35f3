/*
 * Splits a six-byte elementary file into two three-byte text codes, at offsets 0 and 3. Trim drops
 * whitespace only, so any NUL bytes in a field stay in the result, unlike the CPR maps, which
 * strip them.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    internal class GDNPR1 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020001";   
        public GDNPR1()
        {
            EFSize = 6;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = GDNPR1.SELECT_EF;
        }

        public string Nationality
        {
            get
            {
                byte[] bytes = new byte[3];
                Array.Copy(this.buffer, 0, bytes, 0, 3);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string CountryOfBirth
        {
            get
            {
                byte[] bytes = new byte[3];
                Array.Copy(this.buffer, 3, bytes, 0, 3);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }       
    }
}
