using System;
using System.Collections.Generic;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard.PCSC
{
    /// <summary>
    /// Hex text to bytes and back; also callable as extension methods.
    /// </summary>
    public static class SCUtil
    {
        /// <summary>
        /// "00A4 04 00" gives { 0x00, 0xA4, 0x04, 0x00 }; spaces are ignored.
        /// </summary>
        public static byte[] ToByteArray(this string hex)
        {
            hex = hex.Replace(" ", "");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public static string FromByteArray(this byte[] bytes)
        {
            return bytes == null ? string.Empty : FromByteArray(bytes, 0, bytes.Length);
        }

        public static string FromByteArray(this byte[] bytes, int start, int length)
        {
            StringBuilder sb = new StringBuilder(length * 2);
            for (int i = start; i < start + length; i++)
            {
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static string FromByte(this byte value)
        {
            return value.ToString("X2");
        }
    }

    /// <summary>
    /// An ISO 7816-4 command APDU: header, optional data (with Lc) and Le when above zero.
    /// </summary>
    public class CardCommand
    {
        private byte[] data;

        public byte CLA { get; set; }
        public byte INS { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public int Le { get; set; }

        public void SetData(byte[] commandData)
        {
            data = commandData;
        }

        public void Clear()
        {
            CLA = INS = P1 = P2 = 0;
            Le = 0;
            data = null;
        }

        public byte[] GenerateBytes()
        {
            List<byte> apdu = new List<byte> { CLA, INS, P1, P2 };
            if (data != null && data.Length > 0)
            {
                apdu.Add((byte)data.Length);
                apdu.AddRange(data);
            }
            if (Le > 0)
            {
                apdu.Add((byte)Le);
            }
            return apdu.ToArray();
        }
    }
}
