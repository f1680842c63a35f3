/*
 * Holds a 20000-byte elementary file as raw bytes. Photo copies the whole buffer into a new array
 * each call, so callers can change it without touching buffer.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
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
