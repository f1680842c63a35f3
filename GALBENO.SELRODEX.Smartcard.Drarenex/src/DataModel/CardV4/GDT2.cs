/*
 * Reads a three-byte elementary file as a two-byte and a one-byte trimmed text code. Its SELECT
 * string matches GDNPR1's, and under ISO 7816-4 an EF select with these parameters is relative to
 * the current DF, so the DF selected beforehand decides which file is read.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV4
{
    internal class GDT2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020001";

        public GDT2()
        {
            EFSize = 3;
            buffer = new byte[EFSize];
            this.SelectEFFileCommand = GDT2.SELECT_EF;
        }


        public string DisabilityCode
        {
            get
            {
                byte[] bytes = new byte[2];
                Array.Copy(this.buffer, 0, bytes, 0, 2);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }

        public string VisionCode
        {
            get
            {
                byte[] bytes = new byte[1];
                Array.Copy(this.buffer, 2, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).Trim();
            }
        }
    }
}
