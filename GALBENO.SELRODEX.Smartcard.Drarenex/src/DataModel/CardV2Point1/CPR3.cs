/*
 * Maps a 6000-byte card file holding a 4000-byte photo followed by a 2000-byte signature. Each
 * getter returns a fresh copy of its slice, so changing the result leaves the parsed buffer
 * untouched.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    internal class CPR3 : BIDMemoryMap
    {

		private const string SELECT_EF = "00A4020C020003";
        #region constructors
        public CPR3()
		{
            EFSize = 6000;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        #endregion

        public byte[] Photo
        {
            get{
                byte[] Photo = new byte[4000];
                Array.Copy(buffer, 0, Photo, 0, 4000);
                return Photo;
            }
        }

        public byte[] Signature
        {
            get{
                byte[] Signature = new byte[2000];
                Array.Copy(buffer, 4000, Signature, 0, 2000);
                return Signature;
            }
        }
    }
}
