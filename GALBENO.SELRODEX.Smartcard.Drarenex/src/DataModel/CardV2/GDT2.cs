/*
 * Reads a 3-byte record as a 2-byte code at offset 0 and a 1-byte code at offset 2, each decoded
 * as UTF-8 and trimmed of surrounding whitespace.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2
{
    class GDT2:BIDMemoryMap
    {
        /// <summary>
        /// Same bytes as GDNPR1's select; the file reached depends on which DF is current when it
        /// is sent.
        /// </summary>
        private const string SELECT_EF = "00A4020C020001";

        public GDT2()
        {
            EFSize = 3;
            buffer = new byte[EFSize];

            SelectEFFileCommand = SELECT_EF;
        }

        /// <summary>
        /// Disability Code 2 Chars
        /// </summary>
        public string DisabilityCode
        {
            get
            {
                byte[] strNo = new byte[2];
                Array.Copy(buffer, 0, strNo, 0, 2);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }

        /// <summary>
        /// Vision Code 1 Char
        /// </summary>
        public string VisionCode
        {
            get
            {
                byte[] strNo = new byte[1];
                Array.Copy(buffer, 2, strNo, 0, 1);
                return Encoding.UTF8.GetString(strNo).Trim();
            }
        }
    }
}
