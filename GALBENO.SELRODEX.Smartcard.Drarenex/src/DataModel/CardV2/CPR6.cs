/*
 * Exposes a 3972-byte record as read-only string properties, each decoding a fixed slice of the
 * inherited buffer. The fields tile the record with no gaps. Four 794-byte employment blocks start
 * at 0, 794, 1588 and 2382. Each block holds an English occupation (64 bytes), its Arabic form
 * (128), an employer number (9), an employer name (197), its Arabic form (394) and two one-byte
 * flags. Sponsor, labor, education and clearing-agent fields then fill bytes 3176 to 3971. Getters
 * only read the buffer, so their values reflect whatever bytes were placed there after
 * construction.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    public class CPR6:BIDMemoryMap
    {
        /// <summary>
        /// Hex APDU for an ISO 7816-4 SELECT with P1 02 (elementary file under the current DF) and
        /// P2 0C (no response data). The last two bytes, 0006, are the file identifier.
        /// </summary>
        private const string SELECT_EF = "00A4020C020006";
       

        /// <summary>
        /// Sets the inherited size, allocates the buffer at exactly that size so every offset below
        /// up to 3971 is in range, and stores the select command. Size and layout must agree, since
        /// Array.Copy throws if the buffer is shorter than a getter's offset plus length.
        /// </summary>
        public CPR6()
        {
            EFSize = 3972;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }
        

       

        /// <summary>
        /// 1st Employer Name Arabic
        /// </summary>
        public string EmployerName1Arabic
        {
            // Block 1 runs occupation 0–63, Arabic occupation 64–191, number 192–200 and name
            // 201–397. This Arabic name therefore covers 398–791, twice the 197 bytes of the
            // English name.
            get
            {
                byte[] strNo = new byte[394];
                Array.Copy(buffer, 398, strNo, 0, 394);
                // Every getter in this class decodes the same way: UTF-8 over the fixed slice,
                // TrimEnd for trailing whitespace, then Replace to drop all NUL characters
                // anywhere in the text. So "AB" followed by NUL padding yields "AB".
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 2nd Employer Name Arabic
        /// </summary>
        public string EmployerName2Arabic
        {
            // Same field as in block 1, shifted by one 794-byte block: 398 + 794 = 1192.
            get
            {
                byte[] strNo = new byte[394];
                Array.Copy(buffer, 1192, strNo, 0, 394);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 3rd Employer Name Arabic
        /// </summary>
        public string EmployerName3Arabic
        {
            // 398 + 2 × 794 = 1986.
            get
            {
                byte[] strNo = new byte[394];
                Array.Copy(buffer, 1986, strNo, 0, 394);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 4th Employer Name Arabic
        /// </summary>
        public string EmployerName4Arabic
        {
            // 398 + 3 × 794 = 2780, ending at 3173 just before the two block-4 flags.
            get
            {
                byte[] strNo = new byte[394];
                Array.Copy(buffer, 2780, strNo, 0, 394);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Latest Education Degree Arabic
        /// </summary>
        public string LatestEducationDegreeArabic
        {
            // Last multi-byte field: 3843 + 128 = 3971, leaving only the clearing-agent byte after
            // it.
            get
            {
                byte[] strNo = new byte[128];
                Array.Copy(buffer, 3843, strNo, 0, 128);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Occupation Description Arabic
        /// </summary>
        public string OccupationDescription1Arabic
        {
            // Block 1 Arabic occupation, bytes 64–191, directly after the 64-byte English
            // occupation at 0.
            get
            {
                byte[] strNo = new byte[128];
                Array.Copy(buffer, 64, strNo, 0, 128);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 2nd Occupation Description Arabic
        /// </summary>
        public string OccupationDescription2Arabic
        {
            // 64 + 794 = 858.
            get
            {
                byte[] strNo = new byte[128];
                Array.Copy(buffer, 858, strNo, 0, 128);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 3rd Occupation Description Arabic
        /// </summary>
        public string OccupationDescription3Arabic
        {
            // 64 + 2 × 794 = 1652.
            get
            {
                byte[] strNo = new byte[128];
                Array.Copy(buffer, 1652, strNo, 0, 128);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 4th Occupation Description Arabic
        /// </summary>
        public string OccupationDescription4Arabic
        {
            // 64 + 3 × 794 = 2446.
            get
            {
                byte[] strNo = new byte[128];
                Array.Copy(buffer, 2446, strNo, 0, 128);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Sponsor Name Arabic
        /// </summary>
        public string SponsorNameArabic
        {
            // Follows the sponsor number (3176, 9 bytes) and English sponsor name (3185, 197
            // bytes): 3185 + 197 = 3382, running to 3775.
            get
            {
                byte[] strNo = new byte[394];
                Array.Copy(buffer, 3382, strNo, 0, 394);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        

        /// <summary>
        /// Clearing Agent Indicator
        /// </summary>
        public string ClearingAgentIndicator
        {
            // Final byte of the record, at 3971; a zero byte here gives an empty string because
            // the NUL is removed.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 3971, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employer Flag 1
        /// </summary>
        public string EmployerFlag1
        {
            // First of the two one-byte flags that close block 1, at 792, right after the Arabic
            // employer name ends at 791.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 792, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employer Flag 2
        /// </summary>
        public string EmployerFlag2
        {
            // 792 + 794 = 1586.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 1586, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employer Flag 3
        /// </summary>
        public string EmployerFlag3
        {
            // 792 + 2 × 794 = 2380.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 2380, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employer Flag 4
        /// </summary>
        public string EmployerFlag4
        {
            // 792 + 3 × 794 = 3174.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 3174, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

      

        /// <summary>
        /// 1st Employer Name
        /// </summary>
        public string EmployerName1
        {
            // Block 1 employer name, bytes 201–397, after the 9-byte employer number at 192.
            get
            {
                byte[] strNo = new byte[197];
                Array.Copy(buffer, 201, strNo, 0, 197); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 2nd Employer Name
        /// </summary>
        public string EmployerName2
        {
            // 201 + 794 = 995.
            get
            {
                byte[] strNo = new byte[197];
                Array.Copy(buffer, 995, strNo, 0, 197); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 3rd Employer Name
        /// </summary>
        public string EmployerName3
        {
            // 201 + 2 × 794 = 1789.
            get
            {
                byte[] strNo = new byte[197];
                Array.Copy(buffer, 1789, strNo, 0, 197); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 4th Employer Name
        /// </summary>
        public string EmployerName4
        {
            // 201 + 3 × 794 = 2583.
            get
            {
                byte[] strNo = new byte[197];
                Array.Copy(buffer, 2583, strNo, 0, 197);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 1st Employer No
        /// </summary>
        public string EmployerNo1
        {
            // Bytes 192–200 of block 1. Unlike CPRNO in CardV4.CPR1, this value gets no zero
            // padding, so a short number comes back as stored minus its NULs.
            get
            {
                byte[] strNo = new byte[9];
                Array.Copy(buffer, 192, strNo, 0, 9); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 2nd Employer No
        /// </summary>
        public string EmployerNo2
        {
            // 192 + 794 = 986.
            get
            {
                byte[] strNo = new byte[9];
                Array.Copy(buffer, 986, strNo, 0, 9);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 3rd Employer No
        /// </summary>
        public string EmployerNo3
        {
            // 192 + 2 × 794 = 1780.
            get
            {
                byte[] strNo = new byte[9];
                Array.Copy(buffer, 1780, strNo, 0, 9);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 4th Employer No
        /// </summary>
        public string EmployerNo4
        {
            // 192 + 3 × 794 = 2574.
            get
            {
                byte[] strNo = new byte[9];
                Array.Copy(buffer, 2574, strNo, 0, 9);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

       

        /// <summary>
        /// Employment Flag 1
        /// </summary>
        public string EmploymentFlag1
        {
            // Last byte of block 1, at 793; block 2 starts at 794.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 793, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employment Flag 2
        /// </summary>
        public string EmploymentFlag2
        {
            // 793 + 794 = 1587.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 1587, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employment Flag 3
        /// </summary>
        public string EmploymentFlag3
        {
            // 793 + 2 × 794 = 2381.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 2381, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Employment Flag 4
        /// </summary>
        public string EmploymentFlag4
        {
            // 3175 is the final byte of the four employment blocks; sponsor data starts at 3176.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 3175, strNo, 0, 1); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
         /// Labor Force Participation
         /// </summary>
        public string LaborForceParticipation
        {
            // Two bytes at 3777–3778, between the sponsor flag and the education degree.
            get
            {
                byte[] strNo = new byte[2];
                Array.Copy(buffer, 3777, strNo, 0, 2); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Latest Education Degree
        /// </summary>
        public string LatestEducationDegree
        {
            // Bytes 3779–3842; the Arabic form follows at 3843 with double the length.
            get
            {
                byte[] strNo = new byte[64];
                Array.Copy(buffer, 3779, strNo, 0, 64); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Occupation Description
        /// </summary>
        public string OccupationDescription1
        {
            // Opens the record and block 1 at offset 0.
            get
            {
                byte[] strNo = new byte[64];
                Array.Copy(buffer, 0, strNo, 0, 64); 
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 2nd Occupation Description
        /// </summary>
        public string OccupationDescription2
        {
            // 0 + 794 = 794.
            get
            {
                byte[] strNo = new byte[64];
                Array.Copy(buffer, 794, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 3rd Occupation Description
        /// </summary>
        public string OccupationDescription3
        {
            // 2 × 794 = 1588.
            get
            {
                byte[] strNo = new byte[64];
                Array.Copy(buffer, 1588, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// 4th Occupation Description
        /// </summary>
        public string OccupationDescription4
        {
            // 3 × 794 = 2382.
            get
            {
                byte[] strNo = new byte[64];
                Array.Copy(buffer, 2382, strNo, 0, 64);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Sponsor CPR No or Unit No.
        /// </summary>
        public string SponsorCPRNoorUnitNo
        {
            // First field after the employment blocks, bytes 3176–3184.
            get
            {
                byte[] strNo = new byte[9];
                Array.Copy(buffer, 3176, strNo, 0, 9);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

        /// <summary>
        /// Sponsor Flag
        /// </summary>
        public string SponsorFlag
        {
            // Single byte at 3776, right after the Arabic sponsor name ends at 3775.
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 3776, strNo, 0, 1);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }

            /// <summary>
            /// Sponsor Name
            /// </summary>
            public string SponsorName
        {
            // Bytes 3185–3381, half the length of the Arabic sponsor name that follows.
            get
            {
                byte[] strNo = new byte[197];
                Array.Copy(buffer, 3185, strNo, 0, 197);
                return Encoding.UTF8.GetString(strNo).TrimEnd().Replace("\0", "");
            }
        }
    }
}
