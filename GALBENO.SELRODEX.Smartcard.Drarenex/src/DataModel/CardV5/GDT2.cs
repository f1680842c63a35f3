/*
 * Reads a 3-byte buffer with the same size and select command as the CardV1 GDT2, and adds two
 * getters: DisabilityCode from bytes 0..1 and VisionCode from byte 2.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    class GDT2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020001";

        public GDT2()
        {
            EFSize = 3;

            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }

        public String DisabilityCode
        {
            get
            {
                byte[] tmp = new byte[2];

                Array.Copy(buffer, 0, tmp, 0, 2);

                // Trim() removes white space only, so NUL bytes survive as NUL characters.
                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

        public String VisionCode
        {
            get
            {
                byte[] tmp = new byte[1];

                Array.Copy(buffer, 2, tmp, 0, 1);

                return UTF8Encoding.UTF8.GetString(tmp).Trim();
            }
        }

    }
}
