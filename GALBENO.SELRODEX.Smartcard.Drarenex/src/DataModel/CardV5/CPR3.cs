/*
 * Splits a 6000-byte elementary file into a 4000-byte Photo and the 2000-byte Signature that
 * follows it at offset 4000. Both getters return new raw arrays that include any trailing padding;
 * nothing is trimmed or decoded.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    internal class CPR3:BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

        public CPR3()
        {
            this.EFSize = 6000;
            this.buffer = new byte[this.EFSize];
            this.SelectEFFileCommand = SELECT_EF;
        }

        public byte[] Photo
        {
            get
            {
                byte[] bytes = new byte[4000];
                Array.Copy(this.buffer, 0, bytes, 0, 4000);
                return bytes;
            }
        }

        public byte[] Signature
        {
            get
            {
                byte[] bytes = new byte[2000];
                Array.Copy(this.buffer, 4000, bytes, 0, 2000);
                return bytes;
            }
        }       
    }
}
