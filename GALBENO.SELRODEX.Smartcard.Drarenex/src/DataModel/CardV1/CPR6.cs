/*
 * Decodes employment and sponsor data from a 3972-byte buffer whose layout repeats: four 794-byte
 * employment records, then one sponsor and education tail. Record n starts at (n − 1) × 794.
 * Within a record, fields lie at fixed relative offsets: occupation description 0, Arabic
 * description 64, employer number 192, employer name 201, Arabic employer name 398, employer flag
 * 792 and employment flag 793. Every field, the Arabic ones included, is decoded as UTF-8 with
 * only NULs trimmed from both ends. The offsets, not the declaration order, show where a field
 * sits.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    public class CPR6 : BIDMemoryMap
    {
        private const String SELECT_EF = "80A40804020006";

        public CPR6()
        {
            // 3972 = 4 × 794 record bytes (3176) plus a 796-byte tail running from 3176 to 3971.
            EFSize = 3972;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// Record 1 Arabic employer name: 394 bytes at 398..791, twice the 197 of EmployerName1.
        /// Because it is decoded as UTF-8, '†' is not trimmed as it is for the UTF-16 Arabic fields
        /// in CPR1.
        /// </summary>
        public String EmployerName1Arabic
        {
            get
            {
                byte[] tmp = new byte[394];

                Array.Copy(buffer, 398, tmp, 0, 394);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 2: 398 + 794 = 1192.
        /// </summary>
        public String EmployerName2Arabic
        {
            get
            {
                byte[] tmp = new byte[394];

                Array.Copy(buffer, 1192, tmp, 0, 394);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 3: 398 + 2 × 794 = 1986.
        /// </summary>
        public String EmployerName3Arabic
        {
            get
            {
                byte[] tmp = new byte[394];

                Array.Copy(buffer, 1986, tmp, 0, 394);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 4: 398 + 3 × 794 = 2780, ending at 3173 just before EmployerFlag4.
        /// </summary>
        public String EmployerName4Arabic
        {
            get
            {
                byte[] tmp = new byte[394];

                Array.Copy(buffer, 2780, tmp, 0, 394);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// The 128 bytes right after LatestEducationDegree, 3843..3970, which leaves byte 3971 for
        /// ClearingAgentIndicator.
        /// </summary>
        public String LatestEducationDegreeArabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 3843, tmp, 0, 128);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 1, relative offset 64: 128 bytes directly after the 64-byte English description.
        /// </summary>
        public String OccupationDescription1Arabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 64, tmp, 0, 128);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 794 + 64 = 858.
        /// </summary>
        public String OccupationDescription2Arabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 858, tmp, 0, 128);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 1588 + 64 = 1652.
        /// </summary>
        public String OccupationDescription3Arabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 1652, tmp, 0, 128);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 2382 + 64 = 2446.
        /// </summary>
        public String OccupationDescription4Arabic
        {
            get
            {
                byte[] tmp = new byte[128];

                Array.Copy(buffer, 2446, tmp, 0, 128);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Follows the sponsor's 197-byte English name: 3185 + 197 = 3382, running 394 bytes to
        /// 3775.
        /// </summary>
        public String SponsorNameArabic
        {
            get
            {
                byte[] tmp = new byte[394];

                Array.Copy(buffer, 3382, tmp, 0, 394);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// The buffer's last byte, 3971; a NUL there yields an empty string.
        /// </summary>
        public String ClearingAgentIndicator
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 3971, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

         /// <summary>
         /// One-byte flags sit at relative offset 792 of each record. A NUL byte gives an empty
         /// string, and any other ASCII byte gives one character.
         /// </summary>
         public String EmployerFlag1
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 792, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 794 + 792 = 1586.
        /// </summary>
        public String EmployerFlag2
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 1586, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 1588 + 792 = 2380.
        /// </summary>
        public String EmployerFlag3
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 2380, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 2382 + 792 = 3174.
        /// </summary>
        public String EmployerFlag4
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 3174, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// English employer names are 197 bytes at relative offset 201, between the 9-byte employer
        /// number and the Arabic name. A name that fills all 197 bytes is returned untrimmed.
        /// </summary>
        public String EmployerName1
        {
            get
            {
                byte[] tmp = new byte[197];

                Array.Copy(buffer, 201, tmp, 0, 197);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 794 + 201 = 995.
        /// </summary>
        public String EmployerName2
        {
            get
            {
                byte[] tmp = new byte[197];

                Array.Copy(buffer, 995, tmp, 0, 197);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 1588 + 201 = 1789.
        /// </summary>
        public String EmployerName3
        {
            get
            {
                byte[] tmp = new byte[197];

                Array.Copy(buffer, 1789, tmp, 0, 197);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 2382 + 201 = 2583.
        /// </summary>
        public String EmployerName4
        {
            get
            {
                byte[] tmp = new byte[197];

                Array.Copy(buffer, 2583, tmp, 0, 197);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Nine bytes at relative offset 192. Unlike CPR1.CprNumber, no zero padding is applied, so
        /// a short number stays short.
        /// </summary>
        public String EmployerNo1
        {
            get
            {
                byte[] tmp = new byte[9];

                Array.Copy(buffer, 192, tmp, 0, 9);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 794 + 192 = 986.
        /// </summary>
        public String EmployerNo2
        {
            get
            {
                byte[] tmp = new byte[9];

                Array.Copy(buffer, 986, tmp, 0, 9);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 1588 + 192 = 1780.
        /// </summary>
        public String EmployerNo3
        {
            get
            {
                byte[] tmp = new byte[9];

                Array.Copy(buffer, 1780, tmp, 0, 9);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 2382 + 192 = 2574.
        /// </summary>
        public String EmployerNo4
        {
            get
            {
                byte[] tmp = new byte[9];

                Array.Copy(buffer, 2574, tmp, 0, 9);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Relative offset 793, the last byte of each 794-byte record.
        /// </summary>
        public String EmploymentFlag1
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 793, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 794 + 793 = 1587.
        /// </summary>
        public String EmploymentFlag2
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 1587, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 1588 + 793 = 2381.
        /// </summary>
        public String EmploymentFlag3
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 2381, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 2382 + 793 = 3175, the end of the fourth record.
        /// </summary>
        public String EmploymentFlag4
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 3175, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Two bytes at 3777..3778, directly after SponsorFlag.
        /// </summary>
        public String LaborForceParticipation
        {
            get
            {
                byte[] tmp = new byte[2];

                Array.Copy(buffer, 3777, tmp, 0, 2);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 64 bytes at 3779..3842.
        /// </summary>
        public String LatestEducationDegree
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 3779, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 1 begins the buffer: 64 bytes at 0..63.
        /// </summary>
        public String OccupationDescription1
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 0, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 2 base offset is 794.
        /// </summary>
        public String OccupationDescription2
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 794, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 3 base offset is 1588 = 2 × 794.
        /// </summary>
        public String OccupationDescription3
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 1588, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// Record 4 base offset is 2382 = 3 × 794.
        /// </summary>
        public String OccupationDescription4
        {
            get
            {
                byte[] tmp = new byte[64];

                Array.Copy(buffer, 2382, tmp, 0, 64);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// The first field of the tail, 9 bytes at 3176..3184, right after the fourth record's last
        /// byte.
        /// </summary>
        public String SponsorCPRNoorUnitNo
        {
            get
            {
                byte[] tmp = new byte[9];

                Array.Copy(buffer, 3176, tmp, 0, 9);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// One byte at 3776, just after SponsorNameArabic ends at 3775.
        /// </summary>
        public String SponsorFlag
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 3776, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }

        /// <summary>
        /// 197 bytes at 3185..3381, the same width as the English employer names.
        /// </summary>
        public String SponsorName
        {
            get
            {
                byte[] tmp = new byte[197];

                Array.Copy(buffer, 3185, tmp, 0, 197);

                return UTF8Encoding.UTF8.GetString(tmp).Trim('\0');
            }
        }
    }
}
