/*
 * Reads a photo image from one card object laid out as tag-length-value data. The constructor
 * selects the application and the named object. readPhoto then reads the tag-length buffer, walks
 * it to find the tag's value length and its offset in the value buffer, and pulls the value in
 * chunks of at most 255 bytes, appending each chunk to the result.
 */
using System;


namespace QR_GCC_IDCFW
{
    class Photo
    {

        private GemCard.CardNative CardHandler;


        private VirtualCardEdge VCard = new VirtualCardEdge();


        /// <summary>
        /// Type goes unchanged to SelectObject, so it must be one of the names that method
        /// recognises, such as "Photo".
        /// </summary>
        public Photo(GemCard.CardNative cardHandler, string Type)
        {
            CardHandler = cardHandler;

            try
            {

                VCard.SelectApplet(CardHandler, "gd");
                VCard.SelectObject(CardHandler, Type);

            }
            catch (NullReferenceException)
            {
                throw;
            }


        }

        /// <summary>
        /// Give photo based on card QID card specification
        /// </summary>
        /// <param name="tag">14 for portrait ,15 for profile</param>
        /// <returns>byte array in JPEG format</returns>
        public byte[] readPhoto(int tag)
        {
            short bufLength = VCard.ReadBufferLength(CardHandler, (byte)VirtualCardEdge.BufferType.Value);
            byte[] buffer = VCard.ReadTLBuffer(CardHandler, (short)(bufLength - 2));
            byte[] result=null;
            short valueLength = 0;
            // As in Field.getValue, value offsets begin at 2 and grow by each skipped entry's
            // length.
            short offset = 2;
            short readPos = 0;
            bool bTagFound = false;
            byte MSB, LSB;
            for (int i = 0; i < buffer.Length; i++)
            {

                if (buffer[i] == Convert.ToInt32(tag.ToString(), 16))
                {
                    // A length byte of 255 is an escape: the next two bytes hold the real length,
                    // low byte first. Example: FF 2C 01 gives LSB 0x2C and MSB 1, so the length is
                    // 300.
                    if (buffer[++i] == 255)
                    {
                        LSB = buffer[++i];
                        MSB = buffer[++i];
                        valueLength = VCard.getValueFromMSB_LSB(MSB, LSB);
                    }
                    else
                    {
                        valueLength = (short)(buffer[++i]);
                    }
                    bTagFound = true;
                    break;
                }
                else
                {
                    // Skipped entries use the same short or escaped length form, and the extra ++i
                    // steps keep i and offset aligned with the entry layout.
                    if (buffer[++i] == 255)
                    {
                        LSB = buffer[++i];
                        MSB = buffer[++i];
                        offset += VCard.getValueFromMSB_LSB(MSB, LSB);
                    }
                    else
                    {
                        offset += (short)(buffer[++i]);
                    }
                }
            }


            if (bTagFound == false)
                return null;

            // Each pass reads the smaller of the remaining bytes and 255. A 600-byte value is read
            // as 255, 255 and then 90 bytes, with offset moving forward 255 each time.
            if (valueLength > 255)
            {
                while (readPos < valueLength)
                {
                    byte[] readBuff;

                    if ((valueLength - readPos) < 255)
                        readBuff = VCard.ReadVBuffer(CardHandler, offset, (byte)(valueLength - readPos));
                    else
                        readBuff = VCard.ReadVBuffer(CardHandler, offset, 255);

                    // Both counters advance by a full 255 even after a shorter final chunk; the
                    // loop ends because readPos then reaches or passes valueLength.
                    readPos += 255;
                    offset += 255;


                    // Each chunk is appended by copying the bytes gathered so far and the new
                    // chunk into a fresh array, so result grows by readBuff.Length on every pass.
                    if (result != null)
                    {
                        byte[] temp = new byte[result.Length];
                        Buffer.BlockCopy(result, 0, temp, 0, result.Length);

                        result = new byte[temp.Length + readBuff.Length];

                        Buffer.BlockCopy(temp, 0, result, 0, temp.Length);
                        Buffer.BlockCopy(readBuff, 0, result, (temp.Length), readBuff.Length);
                    }
                    else
                    {
                        result = new byte[readBuff.Length];
                        Buffer.BlockCopy(readBuff, 0, result, 0, readBuff.Length);
                    }
                }
            }
            return result;
        }
    }
}
