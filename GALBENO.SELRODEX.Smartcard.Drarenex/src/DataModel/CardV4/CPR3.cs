/*
 * Splits a 6000-byte buffer into a 4000-byte photo and the 2000 bytes after it as a signature,
 * both returned as raw bytes.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    class CPR3: BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020003";

       
        public CPR3()
        {
            EFSize = 6000;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        public byte[] Photo
        {
            get
            {
                 
                    // Each read fills a new array, so a caller changing it leaves the buffer
                    // untouched; its length is always 4000, padding included.
                    byte[] img = new byte[4000];
                    Array.Copy(buffer, 0, img, 0, 4000);
                    return img;

                
            }
        }

        public byte[] Signature
        {
            get
            {
                
                    byte[] img = new byte[2000];
                    Array.Copy(buffer, 4000, img, 0, 2000);
                    return img;
                
            }
        }
    }
}
