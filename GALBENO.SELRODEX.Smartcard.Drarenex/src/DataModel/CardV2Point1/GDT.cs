/*
 * Defines GDT, which holds only the applet SELECT string and a directory SELECT string, and GDT2.
 * GDT2 reads a 3-byte file into buffer and exposes a 2-byte disability code at offset 0 and a
 * 1-byte vision code at offset 2. Both are returned as trimmed UTF-8 text that keeps any NUL
 * bytes.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1
{
    public class GDT
    {
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
        public const string SELECT_GDT_DF = "00A4000C020201";

        public GDT()
        {
        }
    }

    class GDT2 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020001";

        public GDT2()
        {
            // Three bytes exactly cover DisabilityCode (0 and 1) and VisionCode (2); a shorter
            // buffer would make either getter throw in Array.Copy.
            EFSize = 3;
            buffer = new byte[EFSize];
            SelectEFFileCommand = SELECT_EF;
        }
        public string DisabilityCode
        {
            get
            {
                byte[] b = new byte[2];
                Array.Copy(buffer, 0, b, 0, 2);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }
        public string VisionCode
        {
            get
            {
                byte[] b = new byte[1];
                Array.Copy(buffer, 2, b, 0, 1);
                return Encoding.UTF8.GetString(b).Trim();
            }
        }

    }
}
