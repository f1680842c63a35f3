/*
 * Turns a 1590-byte employment and sponsorship elementary file into strings. The constructor
 * allocates buffer at EFSize and records the SELECT command. Each getter reads a fixed offset and
 * length from buffer, decodes UTF-8, trims trailing whitespace and deletes every NUL, so an
 * all-zero slice gives an empty string. The fields tile offsets 0 to 1589 exactly, with the
 * one-byte ClearingAgentIndicator last, so resizing any field shifts the ones after it and EFSize
 * along with them. Each Arabic field is double the width of its Latin counterpart.
 */
using System;
using System.Linq;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    public class CPR6 : BIDMemoryMap
    {        
        private const string SELECT_EF = "00A4020C020006";

        public CPR6()
        {
            // Must cover offset 1589, or Array.Copy throws in ClearingAgentIndicator.
            EFSize = 1590;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = CPR6.SELECT_EF;
        }      

        public string EmployerName1Arabic
        {
            get
            {
                byte[] bytes = new byte[394];
                Array.Copy(this.buffer, 398, bytes, 0, 394);
                // TrimEnd runs before NULs are removed, so trailing spaces followed by NUL padding
                // stay in the result. A two-byte Arabic character cut at byte 791 decodes to
                // U+FFFD.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");//Removing the non-critical Character\0 from Employee Name Arabic
            }
        }

        public string LatestEducationDegreeArabic
        {
            get
            {
                byte[] bytes = new byte[128];
                Array.Copy(this.buffer, 1461, bytes, 0, 128);
                // The Arabic degree fills 1461 to 1588, right after the 64-byte Latin degree at
                // 1397 to 1460.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string OccupationDescription1Arabic
        {
            get
            {
                byte[] bytes = new byte[128];
                Array.Copy(this.buffer, 64, bytes, 0, 128);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string SponsorNameArabic
        {
            get
            {
                byte[] bytes = new byte[394];
                // Covers 1000 to 1393, after the 197-byte Latin sponsor name at 803 to 999.
                Array.Copy(this.buffer, 1000, bytes, 0, 394);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", ""); //Removing the non-critical Character\0 from Sponsor Name Arabic
            }
        }
        public string ClearingAgentIndicator
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 1589, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }
        public string EmployerFlag1
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 792, bytes, 0, 1);
                // Offsets 792 and 793 hold two single-byte flags, and a byte above 0x7F alone
                // decodes to U+FFFD.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string EmployerName1
        {
            get
            {
                byte[] bytes = new byte[197];
                Array.Copy(this.buffer, 201, bytes, 0, 197);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string EmployerNo1
        {
            get
            {
                byte[] bytes = new byte[9];
                Array.Copy(this.buffer, 192, bytes, 0, 9);
                // Nine bytes at 192 to 200, returned as text without the zero padding CPR1 applies
                // to its number.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string EmploymentFlag1
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 793, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", ""); //Removing the non-critical Character \0 from Employement Flag 1
            }
        }

        public string LaborForceParticipation
        {
            get
            {
                byte[] bytes = new byte[2];
                Array.Copy(this.buffer, 1395, bytes, 0, 2);
                // Two bytes at 1395 and 1396, between SponsorFlag and the Latin degree.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string LatestEducationDegree
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 1397, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string OccupationDescription1
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 0, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string SponsorCPRNoorUnitNo
        {
            get
            {
                byte[] bytes = new byte[9];
                // Covers offsets 794 to 802, right after the two flags.
                Array.Copy(this.buffer, 794, bytes, 0, 9);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string SponsorFlag
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 1394, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string SponsorName
        {
            get
            {
                byte[] bytes = new byte[197];
                Array.Copy(this.buffer, 803, bytes, 0, 197);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }       
    }
}
