using log4net;
using log4net.Config;
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the nationality file; nationality and country of birth together fill its six bytes.
    /// </summary>
    class GDNPR1 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020001";

        public GDNPR1()
        {
            // Six bytes: the nationality code followed by the country of birth code.
            EFSize = 6;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors
        public string Nationality
        {
            get
            {
                byte[] data = new byte[Constant.Nationality_LENGTH];
                Array.Copy(buffer, 0, data, 0, Constant.Nationality_LENGTH);
                // Trim removes padding spaces at both ends of the code.
                return Encoding.UTF8.GetString(data).Trim();
            }
        }

        public string CountryOfBirth
        {
            get
            {
                byte[] data = new byte[Constant.CountryOfBirth_LENGTH];
                // Country of birth begins right after the nationality code.
                Array.Copy(buffer,Constant.Nationality_LENGTH, data, 0, Constant.CountryOfBirth_LENGTH);
                return Encoding.UTF8.GetString(data).Trim();
            }
        }
        #endregion
    }
}
