/*
 * Reads an identity card through the inherited scReader and fills a fresh SmartcardData with its
 * fields. ReadCard connects if needed, reads the serial number and sends a fixed command. It then
 * calls the fetch methods in turn. Each fetch sends its parser object's select command and a fixed
 * follow-up, pulls bytes through readBinaryData, and lets the parser turn them into values. The
 * Include flags set on the agent before ReadCard decide which fetches run. A failed chunk surfaces
 * as ApplicationException, which ReadCard turns into a false result.
 */
using System;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV1;
using GALBENO.SELRODEX.Smartcard.Drarenex;
using System.Reflection;
using log4net;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using System.Windows.Forms;
namespace GALBENO.SELRODEX.Smartcard
{
   public  class CardVersion1New:CardAgent
    {
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Receives replies that are never inspected; readBinaryData uses SmartCardResponseData
        /// instead, and getCardSerialNumber declares its own local of the same name.
        /// </summary>
        private Byte[] Response;


        /// <summary>
        /// scReader is inherited, so it is fetched from SCReader.GetManager only when the base
        /// constructor left it null; SmartCardResponseData has to exist before readBinaryData runs.
        /// </summary>
        public CardVersion1New()
            : base()
        {
            SmartCardResponseData = new SCResponseProcessor();
            if (scReader == null)
            {
                scReader = SCReader.GetManager();
            }
           
        }
        /// <summary>
        /// A failed connection returns false before the try, so no disconnect is sent on that path.
        /// smartcardData is replaced on every call, so after a failure it keeps whatever fields
        /// were filled before it. Exceptions of other types still pass through the finally
        /// disconnect and reach the caller.
        /// </summary>
        public override bool ReadCard(string scReaderName)
        {
            smartcardData = new SmartcardData();
            if (!scReader.IsConnected)
            {
                if (!connectToscReader(scReaderName))
                {
                    log.WarnFormat("Card not connected");
                    return false;
                }
            }
            smartcardData.CardCountry = "TALVANOR";
            // getCardSerialNumber sends its own commands to the card first, and the fixed command
            // below follows them; its reply lands in Response and is not checked.
            smartcardData.CardSerialNumber = getCardSerialNumber();

            scReader.Transmit(SCUtil.ToByteArray("00A404000BF000000078010001435052"), out Response);

            try
            {
                fetchPersonalInfo();
                // Photo and signature share one fetch, which rechecks each flag so only the
                // requested parts are read.
                if (IsIncludePhoto || IsIncludeSigature)
                {
                    fetchBiometricInfo();
                }
                if (IsIncludeAddress)
                {
                    fetchAddressInfo();
                }
                if (IsIncludeImmigrationInfo)
                {
                    fetchImmigrationInfo();
                }
            }
            catch (ApplicationException ex)
            {
                // A chunk the card would not read fails the whole read.
                log.WarnFormat("Card read failed, {0}", ex.Message);
                return false;
            }
            finally
            {
                // Eject is used here, unlike the Leave used while probing the card structure, on
                // every way out; personal info is read even when IncludePersonInfo is false.
                scReader.Disconnect(SCardDisposition.Eject);
            }
            return true;
        }

        /// <summary>
        /// Reads the whole address file from offset 0, with its length given by cpr3.EFSize. It
        /// then hands the parsed cpr3 to getAddlPropertiesUsingReflection, as fetchPersonalInfo
        /// does with cpr1.
        /// </summary>
        private void fetchAddressInfo()
        {
            CPR3 cpr3 = new CPR3();

            log.DebugFormat("selecting Card EF -{0}", cpr3.SelectEFFileCommand);
            scReader.Transmit(SCUtil.ToByteArray(cpr3.SelectEFFileCommand), out Response);
            scReader.Transmit(SCUtil.ToByteArray("00C0000000"), out Response);

            byte[] CPRBinaryData = readBinaryData(0, cpr3.EFSize);
            cpr3.parseBytes(CPRBinaryData);
            this.getAddlPropertiesUsingReflection(cpr3);
        }

        /// <summary>
        /// Photo and signature lie back to back: the photo spans bytes 6 to 4005, and the signature
        /// runs from 4006 to 6005. The same offsets go to parseBytes so cpr2 can place each chunk.
        /// The outer test repeats ReadCard's, so the select is always sent when called from there.
        /// </summary>
        private void fetchBiometricInfo()
        {
            CPR2 cpr2 = new CPR2();

                if (IsIncludePhoto || IsIncludeSigature)
                {
                    scReader.Transmit(SCUtil.ToByteArray(cpr2.SelectEFFileCommand), out Response);
                    scReader.Transmit(SCUtil.ToByteArray("00C0000000"), out Response);
                }

                if (IsIncludePhoto)
                {
                    byte[] Photo = readBinaryData(6, 4000);
                    cpr2.parseBytes(Photo, 6, 4000);
                    smartcardData.Photo = cpr2.Photo;
                }

                if (IsIncludeSigature)
                {
                    byte[] Signature = readBinaryData(4006, 2000);
                    cpr2.parseBytes(Signature, 4006, 2000);
                    smartcardData.Signature = cpr2.Signature;
                }

        }

        /// <summary>
        /// Reads 72 bytes from offset 0 and keeps only the nationality from the parsed record.
        /// </summary>
        private void fetchImmigrationInfo()
        {
            GDNPR1 gdnpr1 = new GDNPR1();

            scReader.Transmit(SCUtil.ToByteArray(gdnpr1.SelectEFFileCommand), out Response);
            scReader.Transmit(SCUtil.ToByteArray("00C0000000"), out Response);

            byte[] GDNPR1Data = readBinaryData(0, 72);
            gdnpr1.parseBytes(GDNPR1Data);
            smartcardData.NationalityCode = gdnpr1.Nationality;
        }


        private void fetchPersonalInfo()
        {
            
            //~~~~~~~~~~~~~~New DD CPR1 to be read
            CPR1 cpr1 = new CPR1();

            scReader.Transmit(SCUtil.ToByteArray(cpr1.SelectEFFileCommand), out Response);
            scReader.Transmit(SCUtil.ToByteArray("00C0000000"), out Response);



            byte[] CPRBinaryData = readBinaryData(0, cpr1.EFSize);
            cpr1.parseBytes(CPRBinaryData);
            smartcardData.IdNumber = cpr1.CprNumber;

            string StrName;
            // Each part is trimmed and blank parts are skipped, with one space after each kept
            // part, then the trailing space is trimmed: "ALI ", "", " HASAN" give "ALI HASAN". A
            // null part makes Trim throw NullReferenceException, which ReadCard does not catch.
            foreach (string WS in new string[] {   cpr1.FirstNameEnglish,    cpr1.MiddleName1English, 
                cpr1.MiddleName2English, cpr1.MiddleName3English, cpr1.MiddleName4English,cpr1.LastNameEnglish})
            {
                StrName = WS.Trim();
                smartcardData.EnglishFullName += string.IsNullOrEmpty(StrName) ? "" : StrName + " ";
            }
            smartcardData.EnglishFullName = smartcardData.EnglishFullName.Trim();
            

            // The Arabic parts are joined the same way.
            foreach (string WS in new string[] { cpr1.FirstNameArabic,    cpr1.MiddleName1Arabic, 
                cpr1.MiddleName2Arabic, cpr1.MiddleName3Arabic, cpr1.MiddleName4Arabic,cpr1.LastNameArabic})
            {
                StrName = WS.Trim();
                smartcardData.ArabicFullName += string.IsNullOrEmpty(StrName) ? "" : StrName + " ";
            }
            smartcardData.ArabicFullName = smartcardData.ArabicFullName.Trim();
            

            smartcardData.Gender = cpr1.Gender;
            // The eight characters are taken as year, month, day and rewritten day first:
            // "19851231" becomes "31/12/1985". Any other length leaves BirthDate unset.
            string StrDOB = cpr1.DateOfBirth;
            if (StrDOB.Length == 8)
            {
                smartcardData.BirthDate = string.Format("{0}/{1}/{2}", StrDOB.Substring(6, 2), StrDOB.Substring(4, 2), StrDOB.Substring(0, 4));
                log.DebugFormat("Birth Date={0}", smartcardData.BirthDate);
            }

            // The expiry date is reformatted the same way, and only when it has exactly eight
            // characters.
            if (cpr1.CardExpiryDate.Length == 8)
            {
                smartcardData.CardexpiryDate = string.Format("{0}/{1}/{2}", cpr1.CardExpiryDate.Substring(6, 2), cpr1.CardExpiryDate.Substring(4, 2), cpr1.CardExpiryDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardexpiryDate);
            }
            this.getAddlPropertiesUsingReflection(cpr1);
        }

        /// <summary>
        /// Sends two commands built field by field and converts only the second reply; a null
        /// reply, or one of four bytes or fewer, returns the empty string.
        /// </summary>
        private string getCardSerialNumber()
        {
            string SerialNumber = string.Empty;

            CardCommand Cmd = new CardCommand();
            Cmd.CLA = 0x00;
            Cmd.INS = 0xA4;
            Cmd.P1 = 0x04;
            Cmd.P2 = 0x00;
            Cmd.Le = 0;
            Cmd.SetData(SCUtil.ToByteArray("F0000000744150500017"));

            byte[] Response;
            scReader.Transmit(Cmd.GenerateBytes(), out Response);

            CardCommand SerialCmd = new CardCommand();
            SerialCmd.CLA = 0xD0;
            SerialCmd.INS = 0x02;
            SerialCmd.P1 = 0x00;
            SerialCmd.P2 = 0x00;
            SerialCmd.Le = 9;
            scReader.Transmit(SerialCmd.GenerateBytes(), out Response);

            if (Response != null && Response.Length > 4)
            {
                SerialNumber = SCUtil.FromByteArray(Response, 0, Response.Length - 4);
            }
            return SerialNumber;
        }
        /// <summary>
        /// Reads Length bytes from Offset in chunks, each one a read command followed by a GET
        /// RESPONSE. Each chunk's bytes land at their position relative to Offset. If MAX_LENGTH
        /// were 255, a 600-byte read from offset 0 would go as 255, 255 and 90 bytes at offsets 0,
        /// 255 and 510. Because the test follows the body, a Length of 0 still sends one pair of
        /// commands.
        /// </summary>
        private byte[] readBinaryData(int Offset, int Length)
        {
            byte[] ReturnData;
            CardCommand Cmd = new CardCommand();

            byte[] AddressIndicator;
            int NextLength = MAX_LENGTH;
            ReturnData = new byte[Length];
            int TempOffSet = Offset;
            do
            {
                Cmd.Clear();

                Cmd.CLA = 0x80;
                Cmd.INS = 0xB4;
                // The address bytes come from the running offset, so each command asks for the
                // next unread part.
                AddressIndicator = getLowAndHighBytes(TempOffSet);
                Cmd.P1 = AddressIndicator[1];
                Cmd.P2 = AddressIndicator[0];
                Cmd.Le = 0;
                // The requested length in the data field is the bytes still remaining, at most 255.
                NextLength = (Length - (TempOffSet - Offset)) > MAX_LENGTH ? MAX_LENGTH : Length - (TempOffSet - Offset);
                // Convert.ToByte throws OverflowException above 255, so MAX_LENGTH has to fit in a
                // byte.
                Cmd.SetData(new byte[] { Convert.ToByte(NextLength) });

                SmartCardResponseData.ClearData();
                scReader.Transmit(Cmd.GenerateBytes(), out SmartCardResponseData.SCResponseData);

                // A failed read command fails the whole read, so no parser gets a missing chunk.
                if (!SmartCardResponseData.ParseResponseData()) throw new ApplicationException(SmartCardResponseData.ResponseMessage);

                Cmd.Clear();

                Cmd.CLA = 0x00;
                Cmd.INS = 0xC0;
                Cmd.P1 = 0x00;
                Cmd.P2 = 0x00;
                Cmd.Le = Convert.ToByte(NextLength);

                SmartCardResponseData.ClearData();
                scReader.Transmit(Cmd.GenerateBytes(), out SmartCardResponseData.SCResponseData);
                // A failed GET RESPONSE, or one shorter than NextLength, fails the read the same way.
                if (!SmartCardResponseData.ParseResponseData() || SmartCardResponseData.SCResponseData.Length < NextLength) throw new ApplicationException(SmartCardResponseData.ResponseMessage);

                // Only NextLength bytes are copied, so any extra trailing bytes in the reply are
                // dropped.
                Array.Copy(SmartCardResponseData.SCResponseData, 0, ReturnData, TempOffSet - Offset, NextLength);
                TempOffSet += NextLength;

            }
            while ((TempOffSet - Offset) < Length);

            return ReturnData;
        }
        /// <summary>
        /// Sends one read command and one GET RESPONSE for Length bytes at Offset, with no chunking
        /// or parsing; Response ends up holding the second reply. A Length above 255 makes
        /// Convert.ToByte throw.
        /// </summary>
        private void readData(int Offset, int Length, ref byte[] Response)
        {
            CardCommand Cmd = new CardCommand();

            Cmd.CLA = 0x80;
            Cmd.INS = 0xB4;
            byte[] AddressIndicator = getLowAndHighBytes(Offset);
            Cmd.P1 = AddressIndicator[1];
            Cmd.P2 = AddressIndicator[0];
            Cmd.Le = 0;
            Cmd.SetData(new byte[] { Convert.ToByte(Length) });
            scReader.Transmit(Cmd.GenerateBytes(), out Response);

            Cmd.Clear();

            Cmd.CLA = 0x00;
            Cmd.INS = 0xC0;
            Cmd.P1 = 0x00;
            Cmd.P2 = 0x00;
            Cmd.Le = Convert.ToByte(Length);

            scReader.Transmit(Cmd.GenerateBytes(), out Response);
        }
    }
}
