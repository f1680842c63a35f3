/*
 * Reads the card's expiry date, issue date and issuing authority out of a fixed 36-byte buffer as
 * trimmed UTF-8 strings. The getters only slice buffer, so they return whatever bytes were placed
 * there after construction.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    public class CPR2:BIDMemoryMap
    {
        /// <summary>
        /// Layout: expiry date 0 to 7, issue date 8 to 15, issuing authority 16 to 35.
        /// </summary>
        const int CPR2_SIZE = 36;
        const string SELECT_EF = "00A4020C020002";

        public CPR2()
		{
            EFSize = CPR2_SIZE;
            // The buffer length follows EFSize, which keeps every fixed offset below in bounds.
            // Before it is filled, the buffer is all NUL bytes, so every getter returns an empty
            // string.
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public string CardExpiryDate
        {
            get{
                byte[] CardExpiryDate = new byte[8];
                Array.Copy(buffer, 0, CardExpiryDate, 0, 8);
                // NUL padding is removed, so an unwritten date is empty and fails the length check.
                return Encoding.UTF8.GetString(CardExpiryDate).Replace("\0", "").Trim();
            }
        }

        public string CardIssueDate
        {
            get
            {
                byte[] CardIssueDate = new byte[8];
                Array.Copy(buffer, 8, CardIssueDate, 0, 8);
                return Encoding.UTF8.GetString(CardIssueDate).Replace("\0", "").Trim();
            }
        }

        public string IssuingAuthority
        {
            get{
                byte[] IssuingAuthority = new byte[20];
                // Bytes 16 to 35 end exactly at the end of the buffer. A multibyte character cut
                // off at byte 35 decodes as a replacement character.
                Array.Copy(buffer, 16, IssuingAuthority, 0, 20);
                return Encoding.UTF8.GetString(IssuingAuthority).Replace("\0", "").Trim();
            }
        }
    }
}
