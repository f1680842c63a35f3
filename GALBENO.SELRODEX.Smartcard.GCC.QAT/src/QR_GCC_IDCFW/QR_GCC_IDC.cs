/*
 * Public entry point for reading an identity card through a PC/SC reader. QRAuthenticateandConnect
 * must run first: it creates the connection, selects the card application, runs a challenge
 * exchange, and keeps the connection in the card field. QRReadBgrphData, QRReadPortrait and
 * QRDisconnect all reuse that field. The read methods build Field or Photo helpers over the shared
 * connection, and each helper selects its own card object before reading.
 */
using System;
using GemCard;
using System.Security.Cryptography;

namespace QR_GCC_IDCFW
{
    public class QR_GCC_IDC
    {
        private CardNative card;
        /// <summary>
        /// With a reader name it connects to that reader directly; otherwise it tries the listed
        /// readers in order and stops at the first that connects. The result is false only when the
        /// final status word is not 0x9000; other failures propagate as exceptions.
        /// </summary>
        public bool QRAuthenticateandConnect(string readerName)
        {
            bool bReturn = true;
            int i = 0;
            bool bConnectionSuccess = false;
            card = new CardNative();
            if (!string.IsNullOrEmpty(readerName))
            {
                card.Connect(readerName, SHARE.Shared, PROTOCOL.T0);
                bConnectionSuccess = true;
            }
            else
            {

                String[] sReaderList = card.ListReaders();

                // i moves on after each failed reader, and the loop stops once bConnectionSuccess
                // is set.
                while (i < sReaderList.Length && !bConnectionSuccess)
                {
                    try
                    {
                        card.Connect(sReaderList[i], SHARE.Shared, PROTOCOL.T0);
                        i++;
                        bConnectionSuccess = true;
                    }
                    catch (NullReferenceException)
                    {
                        // Only a failure on the last reader escapes; earlier failures just move on
                        // to the next reader.
                        if (i == (sReaderList.Length - 1))
                        {
                            bReturn = false;
                            throw;
                        }
                        i++;
                    }
                    catch (Exception)
                    {
                        if (i == (sReaderList.Length - 1))
                        {
                            bReturn = false;
                            throw;
                        }
                        i++;
                    }
                }




            }



            try
            {
                #region Connecting to Qatari card


                byte P1 = 0x04, P2 = 0x00;


                byte INS = 0xA4;
                byte CLA = 0x00;
                byte P3 = 0x07;
                APDUCommand SelApduCmd;
                byte[] appletID = new byte[7] { 0xA0, 0x00, 0x00, 0x00, 0x84, 0x00, 0x00 };



                // Sends ISO 7816 SELECT by name (CLA 00, INS A4, P1 04) with the 7-byte
                // application identifier; its response is not inspected.
                card.BeginTransaction();
                try
                {
                    SelApduCmd = new APDUCommand(CLA, INS, P1, P2, appletID, P3);
                    card.Transmit(SelApduCmd);
                }
                finally
                {
                    // The transaction ends however the select goes.
                    card.EndTransaction(DISCONNECT.Leave);
                }
                #endregion
                #region Authentication
                // The challenge is 64 random letters, lowercased and sent as ASCII bytes. Le 0x40
                // asks for 64 bytes back.
                string random = RandomString(64, true);

                byte CLA2 = 0xB0;
                byte INS2 = 0x74;
                byte P12 = 0x00;
                byte P22 = 0x00;

                /*CHALLENGE*/
                byte[] challenge = System.Text.Encoding.ASCII.GetBytes(random);


                APDUCommand InitSIOApduCmd;
                APDUResponse resp2;
                card.BeginTransaction();
                try
                {
                    /*INITIALIZE SIO*/
                    InitSIOApduCmd = new APDUCommand(CLA2, INS2, P12, P22, challenge, 0x40);
                    APDUResponse resp1 = card.Transmit(InitSIOApduCmd);
                    // GET RESPONSE (INS C0) fetches the reply, using SW2 of the first response as
                    // the expected length.
                    APDUCommand cm1 = new APDUCommand(0x00, 0xC0, 0x00, 0x00, null, resp1.SW2);
                    resp2 = card.Transmit(cm1);
                }
                finally
                {
                    // The transaction ends however the authentication goes.
                    card.EndTransaction(DISCONNECT.Leave);
                }
                #endregion

                // Only the status of the GET RESPONSE reply is checked; 0x9000 leaves the result
                // true.
                if (resp2.Status != 0x9000)
                    bReturn = false;


            }
            catch (NullReferenceException)
            {
                bReturn = false;
                throw;
            }
            catch (Exception)
            {
                bReturn = false;
                throw;
            }



            return bReturn;

        }

        /// <summary>
        /// Disconnects with DISCONNECT.Leave, so the card is not reset; it does nothing when no
        /// connection has been created.
        /// </summary>
        public void QRDisconnect()
        {


            try
            {
                // Nothing to release when no card was ever opened.
                if (card != null)
                    card.Disconnect(DISCONNECT.Leave);
            }
            catch (NullReferenceException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// The arguments follow the BgrphData constructor order: 0x2 QID, 0xd CSN, 0x8 and 0x9
        /// name, 0x6 and 0x7 nationality, 0xA expiry, 0x3 birth date, 0x4 and 0x5 birthplace, 0x1A
        /// sex. Each getValue call reads the length and the tag-length buffer from the card again,
        /// and a tag not found leaves its field null.
        /// </summary>
        public BgrphData QRReadBgrphData()
        {



            Field tbiField = null;
            BgrphData returnBgrphData = null;

            try
            {
                tbiField = new Field(card);
                returnBgrphData = new BgrphData(
                       tbiField.getValue(0x2),
                       tbiField.getValue(0xd),
                       tbiField.getValue(0x8),
                       tbiField.getValue(0x9),
                       tbiField.getValue(0x6),
                       tbiField.getValue(0x7),
                       tbiField.getValue(0xA),
                       tbiField.getValue(0x3),
                      tbiField.getValue(0x4),
                      tbiField.getValue(0x5),
                       tbiField.getValue(0x1A)
                    );
            }

            catch (NullReferenceException)
            {
                throw;
            }

            catch (Exception)
            {
                throw;
            }
            return returnBgrphData;

        }




        /// <summary>
        /// Reads the portrait photo from the card
        /// </summary>
        /// <returns>returns photo buffer</returns>
        public byte[] QRReadPortrait()
        {
            Photo tbiPhoto = null;
            try
            {
                tbiPhoto = new Photo(card, "Photo");

            }
            catch (NullReferenceException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            // Tag 0x0e is 14, which Photo matches against byte 0x14 because it reads the decimal
            // digits as hex.
            return tbiPhoto.readPhoto(0x0e);
        }
        /// <summary>
        /// Each character comes from four random bytes scaled into [0, 1) and mapped onto 'A' to
        /// 'Z'. For example, 0x80000000 gives 0.5, and floor(13 + 65) = 78 is 'N'. lowerCase then
        /// lowercases the whole string.
        /// </summary>
        private string RandomString(int size, bool lowerCase)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] randomBytes = new byte[4];
                for (int i = 0; i < size; i++)
                {
                    random.GetBytes(randomBytes);
                    double fraction = BitConverter.ToUInt32(randomBytes, 0) / (uint.MaxValue + 1.0);
                    char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * fraction + 65)));
                    builder.Append(ch);
                }
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }


    }
}
