/*
 * Holds a 20000-byte elementary file as raw bytes. Photo returns the whole buffer as a new array,
 * so callers can change it without touching buffer.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    internal class CPR8 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020008";

        public CPR8()
        {
            EFSize = 20000;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = CPR8.SELECT_EF;
        }

        public byte[] Photo
        {
            get
            {
                byte[] bytes = new byte[20000];
                Array.Copy(this.buffer, 0, bytes, 0, 20000);
                return bytes;
            }
        }
    }
}
