/*
 * Reads a 33-byte record of six contiguous fields: visa number 0–6, visa expiry 7–14, visa type
 * 15–16, permit number 17–23, permit expiry 24–31 and resident type at 32. Getters copy a slice,
 * decode it as UTF-8 and Trim whitespace from both ends. Dates stay as unparsed eight-character
 * text.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    class GDNPR3:BIDMemoryMap
    {
        /// <summary>
        /// Select command for file identifier 0003 under the current DF.
        /// </summary>
        private const string SELECT_EF = "00A4020C020003";
        

        public GDNPR3()
        {
            EFSize = 33;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// Visa No 7 Chars
        /// </summary>
        public string VisaNo
        {
            get
            {
                byte[] strNo = new byte[7];
                Array.Copy(buffer, 0, strNo, 0, 7);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        ///  Visa Expiry Date YYYYMMDD 8 Chars
        /// </summary>
        public string VisaExpiryDate
        {
            get
            {
                // Starts right after the 7-byte visa number: 0 + 7 = 7.
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 7, strNo, 0, 8);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Visa Type 2 Chars
        /// </summary>
        public string VisaType
        {
            get
            {
                byte[] strNo = new byte[2];
                Array.Copy(buffer, 15, strNo, 0, 2);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Resident Permit No 7 Chars
        /// </summary>
        public string ResidentPermitNo
        {
            get
            {
                // 15 + 2 = 17, directly after the visa type.
                byte[] strNo = new byte[7];
                Array.Copy(buffer, 17, strNo, 0, 7);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Resident Permit Expiry Date YYYYMMDD 8 Chars
        /// </summary>
        public string ResidentPermitExpiryDate
        {
            get
            {
                byte[] strNo = new byte[8];
                Array.Copy(buffer, 24, strNo, 0, 8);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Type Of Resident 1 Char
        /// </summary>
        public string TypeOfResident
        {
            get
            {
                // Final byte, 32, of the 33-byte buffer.
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 32, strNo, 0, 1);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }
    }
}
