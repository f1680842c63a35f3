using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net.Config;
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    /// <summary>
    /// Maps the file holding the photo image followed by the signature image as raw bytes.
    /// </summary>
    class CPR3 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

        public CPR3()
        {
            // 6000 bytes are read so that both images fit in the buffer.
            EFSize = 6000;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        #region Accessors

        public byte[] Photo
        {
            get
            {
                // Returned array is always 4000 bytes; bytes past Photo_LENGTH stay zero.
                byte[] data = new byte[4000];
                Array.Copy(buffer, 0, data, 0, Constant.Photo_LENGTH);
                return data;
            }
        }

        public byte[] Signature
        {
            get
            {
                byte[] data = new byte[2000];
                // Signature starts right after the photo, at offset Photo_LENGTH.
                Array.Copy(buffer, 0 + Constant.Photo_LENGTH, data, 0, Constant.Signature_LENGTH);
                return data;
            }
        }
        #endregion
    }
}
