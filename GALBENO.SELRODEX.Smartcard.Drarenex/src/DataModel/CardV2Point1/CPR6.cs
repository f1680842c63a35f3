/*
 * Reads occupation, employer, sponsor and education fields from a 1590-byte card file selected by
 * identifier 0006. Each getter copies a fixed slice of buffer, decodes it as UTF-8, trims trailing
 * whitespace and removes NUL bytes, so buffer must be sized and filled first. The properties are
 * declared out of offset order. By offset, the file runs occupation, employer, sponsor, labor
 * force and education, and ends with the one-byte indicator at 1589.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    public class CPR6 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020006";

        public CPR6()
        {
            // 1590 is the contiguous sum: occupation 0 to 191, employer number and names 192 to
            // 791, flag bytes 792 and 793, sponsor number and names 794 to 1393, sponsor flag
            // 1394, labor force 1395 and 1396, and education 1397 to 1588. The indicator at 1589
            // completes it.
            EFSize = 1590;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        public string EmployerName1Arabic
        {
            get
            {
                // Arabic name fields are 394 bytes, twice the 197-byte English names; the 128-byte
                // and 64-byte occupation and education fields keep the same ratio.
                byte[] b = new byte[394];
                Array.Copy(buffer, 398, b, 0, 394);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string LatestEducationDegreeArabic
        {
            get
            {
                byte[] b = new byte[128];
                Array.Copy(buffer, 1461, b, 0, 128);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string OccupationDescription1Arabic
        {
            get
            {
                byte[] b = new byte[128];
                Array.Copy(buffer, 64, b, 0, 128);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorNameArabic
        {
            get
            {
                byte[] b = new byte[394];
                Array.Copy(buffer, 1000, b, 0, 394);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string ClearingAgentIndicator
        {
            get
            {
                byte[] b = new byte[1];
                // This is the last byte of the file, since offset 1589 is EFSize minus one.
                Array.Copy(buffer, 1589, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string EmployerFlag1
        {
            get
            {
                byte[] b = new byte[1];
                // EmployerFlag1 (792) and EmploymentFlag1 (793) are adjacent single bytes with
                // similar names, so a swapped offset would silently read the other flag.
                Array.Copy(buffer, 792, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string EmployerName1
        {
            get
            {
                byte[] b = new byte[197];
                Array.Copy(buffer, 201, b, 0, 197);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string EmployerNo1
        {
            get
            {
                byte[] b = new byte[9];
                Array.Copy(buffer, 192, b, 0, 9);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string EmploymentFlag1
        {
            get
            {
                byte[] b = new byte[1];
                Array.Copy(buffer, 793, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }

        public string LaborForceParticipation
        {
            get
            {
                byte[] b = new byte[2];
                Array.Copy(buffer, 1395, b, 0, 2);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string LatestEducationDegree
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 1397, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string OccupationDescription1
        {
            get
            {
                byte[] b = new byte[64];
                Array.Copy(buffer, 0, b, 0, 64);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorCPRNoorUnitNo
        {
            get
            {
                byte[] b = new byte[9];
                // Nine bytes, the same width as the number at the start of CPR1.
                Array.Copy(buffer, 794, b, 0, 9);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorFlag
        {
            get
            {
                byte[] b = new byte[1];
                Array.Copy(buffer, 1394, b, 0, 1);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorName
        {
            get
            {
                byte[] b = new byte[197];
                Array.Copy(buffer, 803, b, 0, 197);
                return Encoding.UTF8.GetString(b).TrimEnd().Replace("\0", "");
            }
        }
    }
}
