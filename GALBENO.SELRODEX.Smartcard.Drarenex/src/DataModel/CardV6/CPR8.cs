using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net.Config;
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Reads one large file and returns it whole as an image.
    /// </summary>
    class CPR8 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020008";

        public CPR8()
        {
            // The full 20000 bytes are read and kept.
            EFSize = 20000;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors

        public byte[] Photo
        {
            get
            {
                // Returns a new copy of the whole buffer, so callers changing it do not change the
                // stored data.
                byte[] data = new byte[20000];
                Array.Copy(buffer, 0, data, 0, 20000);
                return data;
            }
        }
        #endregion
    }
}
