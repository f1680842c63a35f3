/*
 * Decodes a 512-byte address and contact elementary file into strings. Each getter copies a fixed
 * slice of buffer, decodes UTF-8, trims trailing whitespace and removes all NULs, so zero bytes
 * left unused in a field vanish from the result. The last field, GovernorateNo, ends exactly at
 * byte 511, which matches EFSize of 512; a smaller buffer would make that copy throw. The Arabic
 * name fields are twice the width of the Latin ones, 128 against 64 bytes.
 */
using System;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.DataModel.CardV5
{
    public class CPR5 : BIDMemoryMap
    {
        private const string SELECT_EF = "00A4020C020005";

        public CPR5()
        {
            this.EFSize = 512;
            this.buffer = new byte[this.EFSize];
            this.SelectEFFileCommand = CPR5.SELECT_EF;
        }

        public string Email
        {
            get
            {
                byte[] bytes = new byte[64];
                Array.Copy(this.buffer, 0, bytes, 0, 64);
                // Only the first 64 bytes are read, and a multi-byte character split at byte 63
                // decodes to U+FFFD.
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string ContactNo
        {
            get
            {
                byte[] bytes = new byte[12];
                // Twelve bytes at 64 to 75, right after Email; ResidenceNo takes the next twelve,
                // 76 to 87.
                Array.Copy(this.buffer, 64, bytes, 0, 12);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string ResidenceNo
        {
            get
            {
                byte[] bytes = new byte[12];
                Array.Copy(this.buffer, 76, bytes, 0, 12);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string FlatNo
        {
            get
            {
                byte[] bytes = new byte[4];
                // The address numbers are four bytes each: flat at 105, building at 109, road at
                // 116, block at 312 and governorate at 508.
                Array.Copy(this.buffer, 105, bytes, 0, 4);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BuildingNo
        {
            get
            {
                byte[] bytes = new byte[4];
                Array.Copy(this.buffer, 109, bytes, 0, 4);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BuildingAlpha
        {
            get
            {
                byte[] bytes = new byte[1];
                // One byte at 113, between BuildingNo and its Arabic form.
                Array.Copy(this.buffer, 113, bytes, 0, 1);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BuildingAlphaArabic
        {
            get
            {
                byte[] bytes = new byte[4];
                // Only bytes 114 and 115 are copied into the four-byte array. The two zero bytes
                // left over decode to NULs that Replace removes, so the result comes from those
                // two bytes alone, for example one two-byte Arabic letter.
                Array.Copy(this.buffer, 114, bytes, 0, 2);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string RoadNo
        {
            get
            {
                byte[] bytes = new byte[4];
                Array.Copy(this.buffer, 116, bytes, 0, 4);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string RoadName
        {
            get
            {
                byte[] bytes = new byte[64];
                // RoadName covers 120 to 183, and RoadNameArabic follows at 184 to 311.
                Array.Copy(this.buffer, 120, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string RoadNameArabic
        {
            get
            {
                byte[] bytes = new byte[128];
                Array.Copy(this.buffer, 184, bytes, 0, 128);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BlockNo
        {
            get
            {
                byte[] bytes = new byte[4];
                Array.Copy(this.buffer, 312, bytes, 0, 4);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BlockName
        {
            get
            {
                byte[] bytes = new byte[64];
                // BlockName covers 316 to 379, and BlockNameArabic follows at 380 to 507.
                Array.Copy(this.buffer, 316, bytes, 0, 64);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string BlockNameArabic
        {
            get
            {
                byte[] bytes = new byte[128];
                Array.Copy(this.buffer, 380, bytes, 0, 128);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }

        public string GovernorateNo
        {
            get
            {
                byte[] bytes = new byte[4];
                Array.Copy(this.buffer, 508, bytes, 0, 4);
                return Encoding.UTF8.GetString(bytes).TrimEnd(new char[0]).Replace("\0", "");
            }
        }
    }
}
