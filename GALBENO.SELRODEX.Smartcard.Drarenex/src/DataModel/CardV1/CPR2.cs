/*
 * Exposes two raw byte blocks of a 6006-byte buffer: Photo at bytes 6..4005 and Signature at
 * 4006..6005, which ends on the buffer's last byte.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV1
{
    class CPR2 : BIDMemoryMap
    {
        private const String SELECT_EF = "80A40804020002";

        public CPR2()
        {
            EFSize = 6006;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public byte[] Photo
        {
            get
            {
                byte[] tmp = new byte[4000];

                Array.Copy(buffer, 6, tmp, 0, 4000);

                // Returns a new array on each call, so callers may modify it without altering the
                // buffer; padding is kept.
                return tmp;
            }
        }

        public byte[] Signature
        {
            get
            {
                byte[] tmp = new byte[2000];

                Array.Copy(buffer, 4006, tmp, 0, 2000);

                return tmp;
            }
        }

    }
}
