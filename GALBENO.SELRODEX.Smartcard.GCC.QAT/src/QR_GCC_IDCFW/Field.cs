/*
 * Reads text fields from the card's generic container. Construction selects the card application
 * and that container once. For each request, getValue fetches the tag-length buffer, walks its
 * entries to find the requested tag's length and its offset in the value buffer, reads those value
 * bytes, and decodes them through getEncoding and decodeViewable. Every read depends on the
 * constructor's selection still being current on the card.
 */
using System;
using System.Text;

namespace QR_GCC_IDCFW
{
    class Field
    {
        /// <summary>
        /// Connection supplied by the caller; every command this class sends goes through it.
        /// </summary>
        private GemCard.CardNative CardHandler;


        private VirtualCardEdge VCard = new VirtualCardEdge();


        public Field(GemCard.CardNative cardHandler)
        {
            CardHandler = cardHandler;

            try
            {

                // The selection must come before any buffer read, because getValue reads whatever
                // object is currently selected.
                VCard.SelectApplet(CardHandler, "gd");
                VCard.SelectObject(CardHandler, "Generic Container");

            }
            catch (NullReferenceException)
            {
                throw;
            }


        }


        /// <summary>
        /// Turns four packed bytes into a dash-joined string by printing each byte in hex, which
        /// shows BCD digits as decimals. Bytes 0x20 0x05 0x12 0x31 give "2005" from the first two,
        /// with the second byte padded to two digits, then "12" and "31", so the result is
        /// "31-12-2005". Only the second byte is padded, so a third or fourth byte of 0x05 prints
        /// as "5". Fewer than four bytes throw IndexOutOfRangeException.
        /// </summary>
        public string ConvertBase10BCDtoBase16BCD(byte[] data)
        {
            string hex0 = string.Empty;
            string hex1 = string.Empty;
            string hex2 = string.Empty;

            hex0 = Convert.ToString(data[0], 16);

            if (Convert.ToString(data[1], 16).Length < 2)
                hex0 += "0";

            hex0 += Convert.ToString(data[1], 16);


            hex1 = Convert.ToString(data[2], 16);

            hex2 = Convert.ToString(data[3], 16);

            return hex2 + "-" + hex1 + "-" + hex0;
        }


        /// <summary>
        /// Maps an encoding name from getEncoding to text: UTF8 decodes the bytes, BCD goes through
        /// ConvertBase10BCDtoBase16BCD, and null, Binary, the empty name or any unlisted name all
        /// yield an empty string.
        /// </summary>
        public string decodeViewable(string encodingType, byte[] data)
        {
           
            string ret = "";

            if (encodingType == null)
                return ret;

            switch (encodingType)
            {
                case "UTF8":
                    return System.Text.Encoding.UTF8.GetString(data);

                case "BCD":
                    return ConvertBase10BCDtoBase16BCD(data);

                case "Binary":

                    break;

                case "":

                    break;
            }

            return ret;
        }


        /// <summary>
        /// Fixed tag-to-encoding table: tags 3, 10 and 11 are BCD, tags 14, 15, 16 and 27 are
        /// Binary, every other tag from 1 to 28 is UTF8, and any tag outside 1–28 maps to the empty
        /// name.
        /// </summary>
        public string getEncoding(int tag)
        {
            switch (tag)
            {
                case 1:
                    return "UTF8";

                case 2:
                    return "UTF8";

                case 3:
                    return "BCD";

                case 4:
                    return "UTF8";

                case 5:
                    return "UTF8";

                case 6:
                    return "UTF8";

                case 7:
                    return "UTF8";

                case 8:
                    return "UTF8";

                case 9:
                    return "UTF8";

                case 10:
                    return "BCD";

                case 11:
                    return "BCD";

                case 12:
                    return "UTF8";

                case 13:
                    return "UTF8";

                case 14:
                    return "Binary";

                case 15:
                    return "Binary";

                case 16:
                    return "Binary";

                case 17:
                    return "UTF8";

                case 18:
                    return "UTF8";

                case 19:
                    return "UTF8";

                case 20:
                    return "UTF8";

                case 21:
                    return "UTF8";

                case 22:
                    return "UTF8";

                case 23:
                    return "UTF8";

                case 24:
                    return "UTF8";

                case 25:
                    return "UTF8";

                case 26:
                    return "UTF8";

                case 27:
                    return "Binary";

                case 28:
                    return "UTF8";

                default:
                    return "";
            }

        }

        /// <summary>
        /// Read Value part of tag
        /// </summary>
        /// <param name="tag">tag to be read</param>
        /// <returns>string based on type provided in specifications</returns>
       
        public string getValue(int tag)
        {
           

            // The value buffer's total length, less 2, sizes the tag-length read. ReadTLBuffer
            // sends the fixed position 00 02 in P1-P2, the same field that ReadVBuffer fills with
            // an offset.
            short bufLength = VCard.ReadBufferLength(CardHandler, (byte)VirtualCardEdge.BufferType.Value);
            byte[] buffer = VCard.ReadTLBuffer(CardHandler, (short)(bufLength-2));
            byte valueLength = 0;
            // Value offsets start at 2, and each entry skipped on the way to the wanted tag adds
            // its length to the offset.
            short offset = 2;
            bool bTagFound = false;

            // Each entry is a tag byte followed by one length byte, so every pass consumes two
            // bytes through ++i. Example: for the buffer 01 05 02 0A and tag 2, entry 01 raises
            // offset to 7, and entry 02 matches, giving 10 bytes at offset 7.
            for (int i = 0; i < buffer.Length; i++)
            {

                // The tag's decimal digits are parsed as hexadecimal before the comparison, so tag
                // 2 matches byte 0x02 and tag 14 matches byte 0x14.
                if (buffer[i] == Convert.ToInt32(tag.ToString(), 16))
                {
                    valueLength = buffer[++i];
                    bTagFound = true;
                    break;
                }
                else
                {
                    offset += (short)(buffer[++i]);
                }
            }


            // A tag not found returns null, and so does a null read. A found value is decoded with
            // the encoding getEncoding gives for the tag number as passed in.
            if (bTagFound == true)
            {

                // valueLength is a single byte, so this one read covers at most 255 bytes.
                byte[] result = VCard.ReadVBuffer(CardHandler, offset, valueLength);





                if (result != null)
                {

                    return decodeViewable(getEncoding(tag), result);


                }
                else
                    return null;
            }
            else
            {
                return null;
            }
        }



    }
}
