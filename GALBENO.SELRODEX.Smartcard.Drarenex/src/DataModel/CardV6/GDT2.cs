/*
 * Exposes a three-byte inherited buffer as two text codes: bytes 0–1 and byte 2, each decoded as
 * UTF-8 and trimmed. The constructor sizes the buffer and sets the inherited select command, and
 * the getters only read it.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV6
{
    class GDT2 : BIDMemoryMap
    {
        private const String SELECT_EF = "00A4020C020001";

        public GDT2()
            :
            base()
        {
            // Three bytes cover both fields; a smaller size would make the getters' Array.Copy
            // throw.
            EFSize = 3;
            //  size for buffer
            buffer = new byte[EFSize];
            //  set carad read command to select variable length file
            SelectEFFileCommand = SELECT_EF;
        }

        public string DisabilityCode
        {
            get
            {
                byte[] tempBuffer = new byte[2];
                Array.Copy(buffer, 0, tempBuffer, 0, 2);
                // Trim strips surrounding whitespace, so two spaces yield an empty string.
                return Encoding.UTF8.GetString(tempBuffer).Trim();
            }
        }


        public string VisionCode
        {
            get
            {
                byte[] tempBuffer = new byte[1];
                Array.Copy(buffer, 2, tempBuffer, 0, 1);
                return Encoding.UTF8.GetString(tempBuffer).Trim();
            }
        }


    }

}
