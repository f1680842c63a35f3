/*
 * Decodes a 1590-byte elementary file of employment, sponsor and education data into strings. The
 * constructor sizes buffer from EFSize and stores the SELECT command. Each property then copies a
 * fixed slice of buffer and decodes it, so what it returns reflects whatever bytes are in buffer
 * when it is read. A fresh instance has a zeroed array and yields empty strings. The slices run
 * back to back from offset 0 to 1589 with no gap or overlap, so moving or resizing one field means
 * shifting its neighbours. Every Arabic field is twice the width of its Latin counterpart: 394
 * against 197 bytes, and 128 against 64.
 */
using System;
using System.Linq;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    public class CPR6 : BIDMemoryMap
    {
        /// <summary>
        /// Hex SELECT command APDU for this elementary file, handed to the base class through
        /// SelectEFFileCommand.
        /// </summary>
        private const string SELECT_EF = "00A4020C020006";

        public CPR6()
        {
            // 1590 is where the last field ends, since ClearingAgentIndicator sits at offset 1589;
            // a smaller size would make Array.Copy throw in that getter.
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
                // The whole 394-byte window is decoded as UTF-8. TrimEnd with an empty array
                // strips whitespace only, and Replace then deletes NULs anywhere, so spaces that
                // sit before NUL padding survive. A two-byte Arabic character cut at the window
                // edge decodes to U+FFFD.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");//Removing the non-critical Character\0 from Employee Name Arabic
            }
        }

        public string LatestEducationDegreeArabic
        {
            get
            {
                byte[] bytes = new byte[128];
                Array.Copy(this.buffer, 1461, bytes, 0, 128);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string OccupationDescription1Arabic
        {
            get
            {
                byte[] bytes = new byte[128];
                // Starts at 64, right after the 64-byte Latin occupation field at offset 0, and
                // ends at 191, where EmployerNo1 begins.
                Array.Copy(this.buffer, 64, bytes, 0, 128);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string SponsorNameArabic
        {
            get
            {
                byte[] bytes = new byte[394];
                Array.Copy(this.buffer, 1000, bytes, 0, 394);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0",""); //Removing the non-critical Character\0 from Sponsor Name Arabic
            }
        }
        public string ClearingAgentIndicator
        {
            get
            {
                byte[] bytes = new byte[1];
                // A single byte above 0x7F is not valid UTF-8 on its own and decodes to U+FFFD; a
                // zero byte yields an empty string.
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
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0",""); //Removing the non critical Character from Employer FLag1
            }
        }

        public string EmployerName1
        {
            get
            {
                byte[] bytes = new byte[197];
                // Covers offsets 201 to 397, between EmployerNo1 (192 to 200) and the Arabic name
                // that starts at 398.
                Array.Copy(this.buffer, 201, bytes, 0, 197);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", ""); //Removing the non critical Character from Employer Name1
            }
        }

        public string EmployerNo1
        {
            get
            {
                byte[] bytes = new byte[9];
                Array.Copy(this.buffer, 192, bytes, 0, 9);
                // The nine bytes come back as text with no zero padding, unlike CPRNO in the
                // CardV5 CPR1 map.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0",""); // Removing the non - Critical Character \0 from Employer No1
            }
        }

        public string EmploymentFlag1
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 793, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0",""); //Removing the non-critical Character \0 from Employement Flag 1
            }
        }

        public string LaborForceParticipation
        {
            get
            {
                byte[] bytes = new byte[2];
                // Two-byte code at 1395 to 1396, placed after the one-byte SponsorFlag at 1394.
                Array.Copy(this.buffer, 1395, bytes, 0, 2);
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
                // Covers offsets 794 to 802, right after the two one-byte flags at 792 and 793.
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
