/*
 * Builds and sends the card commands that the readers in this namespace rely on: application and
 * object selection with ISO 7816 SELECT, and a proprietary read command (CLA 80, INS 82 decimal)
 * that fetches bytes from a tag-length buffer or a value buffer. Each exchange is bracketed by
 * BeginTransaction and EndTransaction with DISCONNECT.Leave. When a read answers with SW1 0x61,
 * the method follows with GET RESPONSE for SW2 bytes and returns that data. Offsets travel in
 * P1-P2 through getMSB_LSB, and two-byte lengths come back through getValueFromMSB_LSB.
 */
using System;
using GemCard;

namespace QR_GCC_IDCFW
{
    class VirtualCardEdge
    {
        /// <summary>
        /// ReadBufferLength sends these enum values as the first data byte, so Value goes out as 1.
        /// The ReadBuffer overloads instead send 0x01 for TagLength and 0x02 for anything else.
        /// </summary>
        public enum BufferType
        {
            TagLength = 0x00,
            Value = 0X01

        }

        private const int OFFSET_START = 3;

        /// <summary>
        /// Splits an offset into a high byte P1 and a low byte P2 through its binary text. Up to 8
        /// binary digits go wholly into P2 with P1 = 0; otherwise the last 8 digits form P2 and the
        /// rest form P1. Example: 300 is 100101100, so P1 = 1 and P2 = 00101100 = 44, and 1*256 +
        /// 44 = 300.
        /// </summary>
        public void getMSB_LSB(short Offset, out byte P1, out byte P2)
        {
            int LSBLength = 8;

            int Startofsecondpart = 0;

            string offsetStr = Convert.ToString(Offset, 2);


            if (offsetStr.Length <= LSBLength)
            {
                P1 = 0;
                P2 = (byte)Offset;
                return;
            }


            Startofsecondpart = offsetStr.Length - LSBLength ;

            P1 = Convert.ToByte(offsetStr.Substring(0, Startofsecondpart),2);
            P2 = Convert.ToByte(offsetStr.Substring(Startofsecondpart,LSBLength),2);


        }

        public int getTagOffset(int tag)
        {
            return 0;
        }

        /// <summary>
        /// Joins two bytes as MSB*256 + LSB, so MSB 1 and LSB 44 give 300. The sum is cast to
        /// short, so an MSB of 0x80 or above comes back negative.
        /// </summary>
        public short getValueFromMSB_LSB(byte MSB, byte LSB)
        {
            short temp1 = Convert.ToInt16(MSB);
            short temp2 = Convert.ToInt16(LSB);

            if (temp1 == 0)
            {
                return (temp2);
            }

            return (short)((MSB * 256) + LSB);
        }
        /// <summary>
        /// Reads 60 bytes from position 00 02 of the chosen buffer; the second data byte and Le are
        /// both 0x3C. It returns the response data directly, with no GET RESPONSE step.
        /// </summary>
        public byte[] ReadBuffer(CardNative CardHandler, BufferType bType)
        {
            byte buffer = 0;

            byte CLA =0x80;
            byte INS =82;
            byte P1 = 0;
            byte P2 =0;
            byte length = 60;

            if (bType == BufferType.TagLength)
            {
                buffer = 0x01;
                P1 = 0x00;
                P2 = 0x02;
            }
            else
            {
                buffer = 0x02;
                P1 = 0x00;
                P2 = 0x02;
            }


            byte[] appletID = new byte[]{ buffer, 0x3C};
            APDUResponse res;
            CardHandler.BeginTransaction();
            try
            {
                APDUCommand apdu_Gen = new APDUCommand(CLA, INS, P1, P2, appletID, length);
                res = CardHandler.Transmit(apdu_Gen);
            }
            finally
            {
                // The transaction ends however the read goes.
                CardHandler.EndTransaction(DISCONNECT.Leave);
            }

            return res.Data;


        }

        /// <summary>
        /// This function reading buffer based on offset and length
        /// </summary>
        /// <param name="CardHandler">card context</param>
        /// <param name="Offset">offset</param>
        /// <param name="readBytesLength">length</param>
        /// <returns></returns>
        public byte[] ReadBuffer(CardNative CardHandler, BufferType bType, Int16 Offset, byte readBytesLength)
        {
            // Sends the same command as the fixed-size overload, but the position comes from
            // Offset via getMSB_LSB, and readBytesLength is sent both in the data and as Le.
            byte buffer = 0;

            byte CLA = 0x80;
            byte INS = 82;
            byte P1 = 0;
            byte P2 = 0;
            byte length = readBytesLength; 

                if (bType == BufferType.TagLength)
                {
                    buffer = 0x01;
                }
                else
                {
                    buffer = 0x02;
                }
            
            getMSB_LSB(Offset, out P1, out P2);

            byte[] appletID = new byte[] { buffer, readBytesLength };
            CardHandler.BeginTransaction();
            APDUCommand apdu_Gen = new APDUCommand(CLA, INS, P1, P2, appletID, length);
            APDUResponse res = CardHandler.Transmit(apdu_Gen);
            CardHandler.EndTransaction(DISCONNECT.Leave);

            return res.Data;
         
        }

        /// <summary>
        /// Reads the two-byte length at position 00 00 of the buffer whose selector byte is
        /// BufferType. The card returns it low byte first, so Data[1] is passed as the MSB: bytes
        /// 2C 01 give 300.
        /// </summary>
        public short ReadBufferLength(CardNative CardHandler, byte BufferType)
        {


            byte CLA = 0x80;
            byte INS = 82;
            byte P1 = 0x00;
            byte P2 = 0x00;

            byte[] appletID = new byte[] { BufferType, 0x02 };
            CardHandler.BeginTransaction();
            APDUCommand apdu_Gen = new APDUCommand(CLA, INS, P1, P2, appletID, 0x02);
            APDUResponse resp = CardHandler.Transmit(apdu_Gen);

            

            CardHandler.EndTransaction(DISCONNECT.Leave);

            // SW1 0x61 means the data is waiting on the card, so GET RESPONSE with Le = SW2
            // collects it. Both paths index Data[0] and Data[1], so a reply shorter than two bytes
            // throws.
            if (resp.SW1 == 0x61)
            {
                CardHandler.BeginTransaction();
                APDUCommand cm1 = new APDUCommand(0x00, 0xC0, 0x00, 0x00, null, resp.SW2);
                APDUResponse resp1 = CardHandler.Transmit(cm1);
                CardHandler.EndTransaction(DISCONNECT.Leave);

                return (getValueFromMSB_LSB(resp1.Data[1], resp1.Data[0]));
            }
            else
                return (getValueFromMSB_LSB(resp.Data[1], resp.Data[0]));
            

      
           
        }


        public int ReadTagLength(int tag)
        {
            return 0;
        }


        /// <summary>
        /// Reads the tag-length buffer from fixed position 00 02. ExpectedLength is cast to byte
        /// for both the data and Le, so only its low 8 bits are sent: 300 goes out as 44.
        /// </summary>
        public byte[] ReadTLBuffer(CardNative CardHandler, short ExpectedLength)
        {
            byte CLA = 0x80;
            byte INS = 82;
            byte P1 = 0x00;
            byte P2 = 0x02;

            byte[] appletID = new byte[] { 0x01, (byte)ExpectedLength };
            CardHandler.BeginTransaction();
            APDUCommand apdu_Gen = new APDUCommand(CLA, INS, P1, P2, appletID, (byte)ExpectedLength);
            APDUResponse resp = CardHandler.Transmit(apdu_Gen);
            CardHandler.EndTransaction(DISCONNECT.Leave);

            if (resp.SW1 == 0x61)
            {
                CardHandler.BeginTransaction();
                APDUCommand cm1 = new APDUCommand(0x00, 0xC0, 0x00, 0x00, null, resp.SW2);
                APDUResponse resp1 = CardHandler.Transmit(cm1);
                CardHandler.EndTransaction(DISCONNECT.Leave);
                return resp1.Data;
            }
            else
                return resp.Data;


        }

        public String ReadValue(int tag)
        {
            return "gsdg";
        }
        /// <summary>
        /// Reads readBytesLength bytes from the value buffer (selector 2) at Offset, which
        /// getMSB_LSB splits into P1-P2. One call returns at most 255 bytes, which is why Photo
        /// reads larger values in chunks.
        /// </summary>
        public byte[] ReadVBuffer(CardNative CardHandler, Int16 Offset, byte readBytesLength)
        {
            

            byte CLA = 0x80;
            byte INS = 82;
            byte P1 = 0;
            byte P2 = 0;

            byte buffer = 2;
            byte[] tagParameter;
            byte length = readBytesLength;

            



            getMSB_LSB(Offset, out P1, out P2);

            tagParameter = new byte[] { buffer, readBytesLength };
            CardHandler.BeginTransaction();
            APDUCommand apdu_Gen = new APDUCommand(CLA, INS, P1, P2, tagParameter, length);
            APDUResponse resp = CardHandler.Transmit(apdu_Gen);

            
            
            CardHandler.EndTransaction(DISCONNECT.Leave);

            if (resp.SW1 == 0x61)
            {
                CardHandler.BeginTransaction();
                APDUCommand cm1 = new APDUCommand(0x00, 0xC0, 0x00, 0x00, null, resp.SW2);
                APDUResponse resp1 = CardHandler.Transmit(cm1);
                CardHandler.EndTransaction(DISCONNECT.Leave);


                return resp1.Data;
               
            }
            else
                return resp.Data;

        }
        /// <summary>
        /// Sends ISO 7816 SELECT by name (P1 04, Lc 7) with a fixed 7-byte application identifier
        /// and does not inspect the response.
        /// </summary>
        public void SelectApplet(CardNative CardHandler, string s)
        {
            byte P11 = 0x04;
            byte P21 = 0x00;
            byte INS1 = 0xA4;
            byte CLA1 = 0x00;
            byte P31 = 0x07;

            byte[] appletID = new byte[] { 0xA0, 0x00, 0x00, 0x01, 0x16, 0x00, 0x00 };

            
            try
            {
                CardHandler.BeginTransaction();
                APDUCommand SelApduCmd = new APDUCommand(CLA1, INS1, P11, P21, appletID, P31);
                CardHandler.Transmit(SelApduCmd);
                CardHandler.EndTransaction(DISCONNECT.Leave);

            }
            catch (NullReferenceException)
            {
                throw;

            }
        }

        /// <summary>
        /// Selects a card object by a two-byte identifier chosen from ObjectName: Generic Container
        /// 00 00, Photo 00 01, Signature 00 02, Iris 00 03, CPLC 9F 7F. Any other name leaves the
        /// data null.
        /// </summary>
        public void SelectObject(CardNative CardHandler, string ObjectName)
        {
            byte P1 = 0x02;
            byte P2 = 0x00;
            byte INS = 0xA4;
            byte CLA = 0x00;

            byte[] appletID = null;

            switch (ObjectName)
            {

                case "Generic Container":
                    appletID = new byte[2];
                    break;

                case "Photo":
                    appletID = new byte[2];
                    appletID[1] = 1;
                    break;

                case "Signature":
                    appletID = new byte[2];
                    appletID[1] = 2;
                    break;

                case "Iris":
                    appletID = new byte[2];
                    appletID[1] = 3;
                    break;

                case "CPLC":
                    appletID = new byte[2];
                    appletID[0] = 0x9F;
                    appletID[1] = 0x7F;
                    break;

            }
            // The finally block ends the transaction, so a failed transmit still releases it.
            CardHandler.BeginTransaction();
            try
            {

                APDUCommand SelApduCmd = new APDUCommand(CLA, INS, P1, P2, appletID, 0x02);
                CardHandler.Transmit(SelApduCmd);

            }
            catch (NullReferenceException)
            {
                throw;

            }
            finally
            {
                // The transaction ends however the select goes.
                CardHandler.EndTransaction(DISCONNECT.Leave);
            }
        }

    }
}
