using System;

namespace GALBENO.SELRODEX.Smartcard.DataModel
{
    /// <summary>
    /// Abstract base class representing the structure of the file on card
    /// </summary>
    public abstract class BIDMemoryMap
    {
        protected byte[] buffer;

        /// <summary>
        /// Virtual so the reflection dump skips this property.
        /// </summary>
        public virtual int EFSize { get; set; }

        public virtual string SelectEFFileCommand { get; set; }

        /// <summary>
        /// Abstract implementation class override this method to represent the byte ranges of the data files.
        /// </summary>
        /// <param name="input"></param>
        public void parseBytes(byte[] input)
        {
            // Accepts the input only when its length equals EFSize exactly; otherwise buffer
            // becomes null and every field getter then throws.
            if (input.Length != EFSize)
            {
                buffer = null;
                return;
            }
            else
                buffer = input;
        }
        /// <summary>
        /// parse the bytes    
        /// </summary>
        /// <param name="input"></param>
        /// <param name="length"></param>
        public void parseBytes(Byte[] input, int length)
        {
            // These overloads fill part of the buffer and leave the rest unchanged, allowing a
            // file to be loaded piece by piece.
            if (buffer == null) { buffer = new byte[EFSize]; }
            Array.Copy(input, buffer, length);
        }
        public void parseBytes(Byte[] input, int offset, int length)
        {
            if (buffer == null) { buffer = new byte[EFSize]; }
            Array.Copy(input, 0, buffer, offset, length);
        }
    }
}
