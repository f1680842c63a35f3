using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the employment, sponsor and education file; fields follow in the order occupation,
    /// employer, flags, sponsor, labor force, education, clearing agent.
    /// </summary>
    public class CPR6 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020006";

        public CPR6()
        {
            // 1590 bytes are read so that the last field, the clearing agent indicator, falls
            // inside the buffer.
            EFSize = 1590;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors

        public string EmployerName1Arabic
        {
            get
            {
                // Array size is fixed at 394 bytes; only EmployerName1Arabic_LENGTH bytes are
                // copied and the remaining zeros are removed after decoding.
                byte[] data = new byte[394];
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH +
                    Constant.EmployerName1_LENGTH, data, 0, Constant.EmployerName1Arabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string LatestEducationDegreeArabic
        {
            get
            {
                byte[] data = new byte[128];
                // Offset covers every field up to and including the English education degree.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH + Constant.SponsorName_LENGTH + Constant.SponsorNameArabic_LENGTH + Constant.SponsorFlag_LENGTH + Constant.LaborForceParticipation_LENGTH + Constant.LatestEducationDegree_LENGTH, data, 0, Constant.LatestEducationDegreeArabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string OccupationDescription1Arabic
        {
            get
            {
                byte[] data = new byte[128];
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH, data, 0, Constant.OccupationDescription1Arabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string SponsorNameArabic
        {
            get
            {
                byte[] data = new byte[394];
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH + Constant.SponsorName_LENGTH, data, 0, Constant.SponsorNameArabic_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }

        public string ClearingAgentIndicator
        {
            get
            {
                byte[] data = new byte[1];
                // Reads the last field, which lies after the Arabic education degree.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH + Constant.SponsorName_LENGTH + Constant.SponsorNameArabic_LENGTH + Constant.SponsorFlag_LENGTH + Constant.LaborForceParticipation_LENGTH + Constant.LatestEducationDegree_LENGTH + Constant.LatestEducationDegreeArabic_LENGTH, data, 0, Constant.ClearingAgentIndicator_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string EmployerFlag1
        {
            get
            {
                byte[] data = new byte[1];
                // Single-character flag right after the Arabic employer name.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH, data, 0, Constant.EmployerFlag1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string EmployerName1
        {
            get
            {
                byte[] data = new byte[197];
                // English employer name follows the employer number.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH, data, 0, Constant.EmployerName1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string EmployerNo1
        {
            get
            {
                byte[] data = new byte[9];
                // Employer number comes right after both occupation descriptions.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH, data, 0, Constant.EmployerNo1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string EmploymentFlag1
        {
            get
            {
                byte[] data = new byte[1];
                // Follows EmployerFlag1 directly.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH, data, 0, Constant.EmploymentFlag1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string LaborForceParticipation
        {
            get
            {
                byte[] data = new byte[2];
                // Comes after the sponsor flag.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH + Constant.SponsorName_LENGTH + Constant.SponsorNameArabic_LENGTH + Constant.SponsorFlag_LENGTH, data, 0, Constant.LaborForceParticipation_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string LatestEducationDegree
        {
            get
            {
                byte[] data = new byte[64];
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH + Constant.SponsorName_LENGTH + Constant.SponsorNameArabic_LENGTH + Constant.SponsorFlag_LENGTH + Constant.LaborForceParticipation_LENGTH, data, 0, Constant.LatestEducationDegree_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string OccupationDescription1
        {
            get
            {
                byte[] data = new byte[64];
                // Occupation description is the first field, at offset zero.
                Array.Copy(buffer, 0 , data, 0, Constant.OccupationDescription1_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorCPRNoorUnitNo
        {
            get
            {
                byte[] data = new byte[9];
                // Sponsor number follows the two employment flags.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH +
                    Constant.EmploymentFlag1_LENGTH , data, 0, Constant.SponsorCPRNoorUnitNo_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorFlag
        {
            get
            {
                byte[] data = new byte[1];
                // Follows the Arabic sponsor name.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH + Constant.SponsorName_LENGTH + Constant.SponsorNameArabic_LENGTH, data, 0, Constant.SponsorFlag_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        public string SponsorName
        {
            get
            {
                byte[] data = new byte[197];
                // English sponsor name follows the sponsor number.
                Array.Copy(buffer, 0 + Constant.OccupationDescription1_LENGTH + Constant.OccupationDescription1Arabic_LENGTH + Constant.EmployerNo1_LENGTH + Constant.EmployerName1_LENGTH + Constant.EmployerName1Arabic_LENGTH + Constant.EmployerFlag1_LENGTH + Constant.EmploymentFlag1_LENGTH +
                    Constant.SponsorCPRNoorUnitNo_LENGTH, data, 0, Constant.SponsorName_LENGTH);
                return Encoding.UTF8.GetString(data).TrimEnd().Replace("\0", "");
            }
        }
        #endregion
    }
}
