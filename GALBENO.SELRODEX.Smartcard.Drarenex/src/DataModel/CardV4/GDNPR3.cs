/*
 * Reads a 33-byte elementary file of visa and residence-permit data as six contiguous text fields,
 * from VisaNo at 0 to TypeOfResident at 32. Each getter copies its slice of buffer, decodes it as
 * UTF-8 and trims whitespace. NUL bytes are kept, and dates come back as raw eight-character
 * strings.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    internal class GDNPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003"; 

        public GDNPR3()
        {            
            // The 33 bytes are VisaNo 7, VisaExpiryDate 8, VisaType 2, ResidentPermitNo 7,
            // ResidentPermitExpiryDate 8 and TypeOfResident 1.
            EFSize = 33;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = GDNPR3.SELECT_EF;
        }

        public string VisaNo
        {
            get
            {
                byte[] bytes = new byte[7];
                Array.Copy(this.buffer, 0, bytes, 0, 7);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string VisaExpiryDate
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 7, bytes, 0, 8);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string VisaType
        {
            get
            {
                byte[] bytes = new byte[2];
                Array.Copy(this.buffer, 15, bytes, 0, 2);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string ResidentPermitNo
        {
            get
            {
                byte[] bytes = new byte[7];
                Array.Copy(this.buffer, 17, bytes, 0, 7);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string ResidentPermitExpiryDate
        {
            get
            {
                byte[] bytes = new byte[8];
                Array.Copy(this.buffer, 24, bytes, 0, 8);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string TypeOfResident
        {
            get
            {
                byte[] bytes = new byte[1];
                // This is the last byte of the file, so the buffer must hold at least 33 bytes for
                // this copy to succeed.
                Array.Copy(this.buffer, 32, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }        
    }
}
