/*
 * Reads a chip card through the PC/SC reader held in scReader and fills a SmartcardData with
 * personal, passport, address, employment, immigration, photo and signature fields. ReadCard
 * drives the sequence: it connects, reads a serial number with a GET DATA command, sends four
 * setup commands, and then calls the fetch methods in a fixed order, most of which select one
 * elementary file and read it through RetrieveFileDataFromCard, while passport data comes from a
 * single READ BINARY. RetrieveFileDataFromCard chains a SELECT that must answer 61xx, a GET
 * RESPONSE for the FCP template, a size lookup on tag 81 and READ BINARY commands in chunks. The
 * read bytes go to the nested TLVParser, which indexes two-byte 9F tags, and the fetch methods
 * copy values out by tag into smartcardData. The methods share scReader, smartcardData,
 * SmartCardResponseData and the Response field, so they are used one after another on one
 * connection.
 */
using GALBENO.SELRODEX.Smartcard.Drarenex;
using GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.DataModel;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV6;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using ImageMagick;
using log4net;
using PCSC.Iso7816;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard
{
    /// <summary>
    /// Card agent for one card layout. Only ReadCard is implemented among the overrides; the
    /// fingerprint, MOC and ReadEstablishedCard/ReadInsertedCard members throw
    /// NotSupportedException.
    /// </summary>
    public class CardVersion6 : CardAgent
    {

        static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared reply buffer for the select commands; every Transmit that writes it replaces the
        /// previous reply, so it only ever holds the latest card answer and is not read back by the
        /// fetch methods.
        /// </summary>
        byte[] Response;

        public CardVersion6()
            : base()
        {
            // A fresh response processor per instance; readBinaryData clears and refills it for
            // every chunk it reads.
            SmartCardResponseData = new SCResponseProcessor();
            // scReader comes from the base class; the manager is only fetched when the base
            // constructor left it null, so an existing reader is reused.
            if (scReader == null)
            {
                scReader = PCSC.SCReader.GetManager();
            }
        }

        public override bool ReadCard(string scReaderName)
        {
            // A new SmartcardData on every call means nothing read from an earlier card survives
            // into this result, even when this read fails part way.
            smartcardData = new SmartcardData();

            // This connect step sits before the try block, so a failed connect returns false
            // without reaching the finally disconnect.
            if (!scReader.IsConnected)
            {
                if (!connectToscReader(scReaderName))
                {
                    log.WarnFormat("Card not connected");
                    return false;
                }
            }

            try
            {
                smartcardData.CardCountry = "TALVANOR";

                log.DebugFormat("Started reading V6 Card");

                // Reconnects with exclusive access and the T0 protocol. Returning false here goes
                // through the finally block, which disconnects the reader if it is still
                // connected.
                if (!scReader.Reconnect(SCardAccessMode.Exclusive, SCardProtocolIdentifiers.T0, SCardDisposition.Unpower))
                {
                    log.WarnFormat("Card not connected");
                    return false;
                }

                // The serial number is the first thing read; a blank serial aborts the whole read
                // before any card file is touched.
                smartcardData.CardSerialNumber = getCardSerialNumber();

                // One retry with an identical GET DATA command; nothing else is done between the
                // two attempts.
                if (smartcardData.CardSerialNumber.Trim().Equals(string.Empty))
                {
                    log.Debug("Trying to reset card for read card serial no again...");

                    smartcardData.CardSerialNumber = getCardSerialNumber();
                }

                // After two blank answers the method gives up; the finally block still
                // disconnects.
                if (smartcardData.CardSerialNumber.Trim().Equals(string.Empty))
                {
                    log.Warn("Card Serial no is null");

                    return false;
                }
                // Four setup commands run in this order before any fetch method; each fetch method
                // sends its own file SELECT only after them. Any non-Success status stops the read
                // with false, and the later fetches never run.
                if (scReader.Transmit(SCUtil.ToByteArray("00A404000CA00000001840000001634200"), out Response) != SCardError.Success)
                    return false;
                if (scReader.TransmitV2(SCUtil.ToByteArray("00A4000C023F00"), Convert.ToUInt32(SCUtil.ToByteArray("00A4000C023F00").Length), out Response) != SCardError.Success)
                    return false;
                if (scReader.TransmitV2(SCUtil.ToByteArray("00A4000C022F00"), Convert.ToUInt32(SCUtil.ToByteArray("00A4000C022F00").Length), out Response) != SCardError.Success)
                    return false;
           		if (scReader.Transmit(SCUtil.ToByteArray("00A4000C027000"), out Response) != SCardError.Success)
                    return false;
                // Personal and passport data are fetched on every successful read; the remaining
                // groups depend on the IsInclude flags inherited from the base class.
                fetchPersonalInfo();

                fetchPassportInfo();

                // The biometric fetch reads the photo and the signature, each when asked for.
                if (IsIncludePhoto || IsIncludeSigature)
                    fetchNewBiometricInfo();

                // The address group is read only when requested; otherwise the address fields keep
                // the values of the new SmartcardData.
                if (IsIncludeAddress)
                    fetchAddressInfo();

                if (IsIncludeEmploymentInfo)
                    fetchEmploymentInfo();

                if (IsIncludeImmigrationInfo)
                    fetchImmigrationInfo();
            }
            finally
            {
                // Runs on normal completion, on each early return false and when a fetch method
                // throws, so the card is released in all those paths; Leave keeps the card in its
                // current state.
                if (scReader.IsConnected)
                    scReader.Disconnect(PCSC.SCardDisposition.Leave);
            }

            // True means the setup commands succeeded; a fetch step that only logged a failed
            // select, or found no tags, still ends here with true and leaves its fields as "N/A"
            // or unset.
            return true;
        }
        /// <summary>
        /// Not supported for this card layout.
        /// </summary>
        public override bool GetBiometricInfo(string readerName, out int fingerId)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Not supported for this card layout.
        /// </summary>
        public override bool PerformMOC(string readerName, byte[] fingerprintImage)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Reads the address file and fills the address fields plus a composed one-line address.
        /// Depends on the setup commands in ReadCard having run first.
        /// </summary>
        private void fetchAddressInfo()
        {
            //Step1
            string CPR5FilePath = "00A4000C027004";
            // A failed first select is only logged at debug level; reading still goes on through
            // RetrieveFileDataFromCard below.
            if (scReader.Transmit(SCUtil.ToByteArray(CPR5FilePath), out Response) != SCardError.Success)
                log.Debug("Error: Address EF Was not selected");

            // Second select of the same file identifier, but with P2 04, so the card answers with
            // a 61xx status that SelectFile accepts and the FCP template can be fetched.
            var ConStrCPR5File = new byte[] { 0x00, 0xA4, 0x00, 0x04, 0x02, 0x70, 0x04 };
            byte[] SelCPR5File = RetrieveFileDataFromCard(ConStrCPR5File);


            TLVParser parser = new TLVParser();
            // When the file could not be read, Parse stores nothing, and every
            // GetUtf8StringFromTlv call below returns "N/A".
            parser.Parse(SelCPR5File);

            // Tag strings are hex byte pairs, so "9F10" and "9F11" look up tag bytes 0x10 and
            // 0x11, not the tenth and eleventh tags.
            smartcardData.FlatNo = parser.GetUtf8StringFromTlv("9F01");
            smartcardData.BuildingNo = parser.GetUtf8StringFromTlv("9F02");
            smartcardData.AlphaEn = parser.GetUtf8StringFromTlv("9F03");
            smartcardData.AlphaArabic = parser.GetUtf8StringFromTlv("9F04");
            smartcardData.RoadNo = parser.GetUtf8StringFromTlv("9F05");
            smartcardData.RoadNameEnglish = parser.GetUtf8StringFromTlv("9F06");
            smartcardData.RoadNameArabic = parser.GetUtf8StringFromTlv("9F07");
            smartcardData.BlockNo = parser.GetUtf8StringFromTlv("9F08");
            smartcardData.BlockNameEnglish = parser.GetUtf8StringFromTlv("9F09");
            smartcardData.BlockNameArabic = parser.GetUtf8StringFromTlv("9F10");
            smartcardData.GovernorateNo = parser.GetUtf8StringFromTlv("9F11");

            // The governorate lookup is keyed by the block number read above. A non-null result is
            // used as index 0 for the English name and index 1 for the Arabic name.
            string[] gov = LookupManager.GetGovernorateName(smartcardData.BlockNo);

            if (gov != null)
            {
                // The names are stored in the MiscellaneousTextData collection under fixed keys,
                // in addition to the composed address below.
                smartcardData.MiscellaneousTextData.Add("GovernorateNameEnglish", gov[0]);
                smartcardData.MiscellaneousTextData.Add("GovernorateNameArabic", gov[1]);
            }

            // The same lookup result is passed on, so constructAddress decides separately, by
            // array length, whether to append a governorate name.
            var fullAddress = constructAddress(gov);

            // English and Arabic address fields receive the same composed text.
            smartcardData.AddressEnglish = fullAddress;
            smartcardData.AddressArabic = fullAddress;
        }

        /// <summary>
        /// Builds the one-line address from the smartcardData fields set in fetchAddressInfo. Each
        /// segment is added only when its leading field is non-null and non-empty; "N/A" from a
        /// missing tag counts as non-empty and is printed.
        /// </summary>
        private string constructAddress(string[] govName)
        {
            StringBuilder builder = new StringBuilder();

            // Example: FlatNo "12", BuildingNo "3", RoadNo "45" and every other field empty give
            // "Flat/Villa 12 Bldg #:3 Road :45". If FlatNo is empty, the result starts with a
            // space before "Bldg #:".
            String flatNo = (!string.IsNullOrEmpty(smartcardData.FlatNo)) ? "Flat/Villa " + smartcardData.FlatNo : "";
            builder.Append(flatNo);

            String bldNo = (string.IsNullOrEmpty(smartcardData.BuildingNo)) ? "" : " Bldg #:" + smartcardData.BuildingNo;
            builder.Append(bldNo);
            String bldName = (string.IsNullOrEmpty(smartcardData.AlphaEn)) ? "" : " Bldg Alpha:" + smartcardData.AlphaEn;
            builder.Append(bldName);
            String rdNo = (string.IsNullOrEmpty(smartcardData.RoadNo)) ? "" : " Road :" + smartcardData.RoadNo;
            builder.Append(rdNo);
            // Only the English road name decides whether this segment appears; the Arabic name
            // follows the slash even when it is empty, giving e.g. "Rd Name :X/".
            String rdName = (string.IsNullOrEmpty(smartcardData.RoadNameEnglish)) ? "" : " Rd Name :" + smartcardData.RoadNameEnglish + "/" + smartcardData.RoadNameArabic;
            builder.Append(rdName);
            String blockNo = (string.IsNullOrEmpty(smartcardData.BlockNo)) ? "" : " Block #:" + smartcardData.BlockNo;
            builder.Append(blockNo);
            String blockName = (string.IsNullOrEmpty(smartcardData.BlockNameEnglish)) ? "" : " Block :" + smartcardData.BlockNameEnglish + "/" + smartcardData.BlockNameArabic;
            builder.Append(blockName);
            String govNo = (string.IsNullOrEmpty(smartcardData.GovernorateNo)) ? "" : " Gov #:" + smartcardData.GovernorateNo;
            builder.Append(govNo);
            // The governorate name is appended only for arrays of three or more entries, and then
            // only entries 0 and 1 are used; a two-entry array adds no "Gov Name:" segment.
            if (govName != null && govName.Length > 2)
            {
                String govNameText = (string.IsNullOrEmpty(govName[0])) ? "" : " Gov Name:" + govName[0] + "/" + govName[1];
                builder.Append(govNameText);
            }

            return builder.ToString();

        }


        /// <summary>
        /// Same format as the overload above, but every value comes from a CPR5 object instead of
        /// smartcardData; BuildingAlpha, RoadName and BlockName take the places of AlphaEn,
        /// RoadNameEnglish and BlockNameEnglish.
        /// </summary>
        private string constructAddress(DataModel.CardV6.CPR5 cpr5, string[] govName)
        {
            StringBuilder builder = new StringBuilder();

            String flatNo = (!string.IsNullOrEmpty(cpr5.FlatNo)) ? "Flat/Villa " + cpr5.FlatNo : "";
            builder.Append(flatNo);

            String bldNo = (string.IsNullOrEmpty(cpr5.BuildingNo)) ? "" : " Bldg #:" + cpr5.BuildingNo;
            builder.Append(bldNo);
            String bldName = (string.IsNullOrEmpty(cpr5.BuildingAlpha)) ? "" : " Bldg Alpha:" + cpr5.BuildingAlpha;
            builder.Append(bldName);
            String rdNo = (string.IsNullOrEmpty(cpr5.RoadNo)) ? "" : " Road :" + cpr5.RoadNo;
            builder.Append(rdNo);
            String rdName = (string.IsNullOrEmpty(cpr5.RoadName)) ? "" : " Rd Name :" + cpr5.RoadName + "/" + cpr5.RoadNameArabic;
            builder.Append(rdName);
            String blockNo = (string.IsNullOrEmpty(cpr5.BlockNo)) ? "" : " Block #:" + cpr5.BlockNo;
            builder.Append(blockNo);
            String blockName = (string.IsNullOrEmpty(cpr5.BlockName)) ? "" : " Block :" + cpr5.BlockName + "/" + cpr5.BlockNameArabic;
            builder.Append(blockName);
            String govNo = (string.IsNullOrEmpty(cpr5.GovernorateNo)) ? "" : " Gov #:" + cpr5.GovernorateNo;
            builder.Append(govNo);
            // Same three-entry rule as in the other overload: entries 0 and 1 are printed only
            // when the array has more than two entries.
            if (govName != null && govName.Length > 2)
            {
                String govNameText = (string.IsNullOrEmpty(govName[0])) ? "" : " Gov Name:" + govName[0] + "/" + govName[1];
                builder.Append(govNameText);
            }

            return builder.ToString();

        }
        /// <summary>
        /// Reads photo and signature from one file at fixed offsets with readBinaryData, using the
        /// CPR3 model to parse them, instead of the TLV parsing of fetchNewBiometricInfo.
        /// </summary>
        private void fetchBiometricInfo()
        {

            var CPR3File = new CPR3();
            if (IsIncludePhoto || IsIncludeSigature)
                scReader.Transmit(SCUtil.ToByteArray(CPR3File.SelectEFFileCommand), out Response);


            // The photo is read only when smartcardData carries no base64 photo yet and the photo
            // flag is set.
            if (smartcardData.PhotoB64Encoded.Equals("") && IsIncludePhoto)
            {
                // Photo area: 4000 bytes from offset 0, read in chunks of at most 255 bytes by
                // readBinaryData.
                byte[] ReadCPR3File = readBinaryData(0, 4000);
                CPR3File.parseBytes(ReadCPR3File, 4000);
                smartcardData.Photo = CPR3File.Photo;
            }

            if (IsIncludeSigature)
            {

                // Signature area: 2000 bytes starting at offset 4000, directly after the photo
                // area; the offset is passed on to parseBytes as well.
                byte[] ReadCPR3File = readBinaryData(4000, 2000);
                CPR3File.parseBytes(ReadCPR3File, 4000, 2000);
                smartcardData.Signature = CPR3File.Signature;
            }
        }
        /// <summary>
        /// Reads photo and signature as two separate files, each selected, read through
        /// RetrieveFileDataFromCard, cut out of its 0x04 element and re-encoded as JPEG. Each part
        /// runs only when its flag is set.
        /// </summary>
        private void fetchNewBiometricInfo()
        {
            //Step1
            if (IsIncludePhoto)
            {
                string CPR2CFilePath = "00A4000C027002";
                // A failed select is only logged; the read below goes on regardless.
                if (scReader.Transmit(SCUtil.ToByteArray(CPR2CFilePath), out Response) != SCardError.Success)
                    log.Debug("Error: photo EF Was not selected");

                // Same file selected again with P2 04 so that RetrieveFileDataFromCard receives
                // the 61xx status it needs.
                var ConStrCPR2File = new byte[] { 0x00, 0xA4, 0x00, 0x04, 0x02, 0x70, 0x02 };
                byte[] SelCPR2File = RetrieveFileDataFromCard(ConStrCPR2File);
                //Step 2

                TLVParser tlvParser = new TLVParser();
                // ParsePhoto skips a 5F06 header and returns the bytes of the first 0x04 element,
                // or null when there is none.
                byte[] PhotoBytestoRead = tlvParser.ParsePhoto(SelCPR2File);

                // Magick.NET detects the input image format from the bytes; the photo is stored as
                // JPEG, not as the bytes held on the card.
                byte[] PhotoNew = ConvertJP2ToJPEG(PhotoBytestoRead);

                smartcardData.Photo = PhotoNew;
            }

            if (IsIncludeSigature)
            {
                // Signature file, handled like the photo but with ParseSignature, which skips a
                // 5F07 header instead of 5F06.
                string CPR3FilePath = "00A4000C027003";
                if (scReader.Transmit(SCUtil.ToByteArray(CPR3FilePath), out Response) != SCardError.Success)
                    log.Debug("Error: signature EF Was not selected");

                var ConStrCPR3File = new byte[] { 0x00, 0xA4, 0x00, 0x04, 0x02, 0x70, 0x03 };
                byte[] SelCPR3File = RetrieveFileDataFromCard(ConStrCPR3File);

                TLVParser tlvParser = new TLVParser();
                byte[] SignatureBytestoRead = tlvParser.ParseSignature(SelCPR3File);

                byte[] SignatureNew = ConvertJP2ToJPEG(SignatureBytestoRead);

                smartcardData.Signature = SignatureNew;

            }

        }
        /// <summary>
        /// Reads the card file described by the CPR2 model with readBinaryData and copies its issue
        /// and expiry dates into smartcardData.
        /// </summary>
        private void fetchCardInfo()
        {

            byte[] EFData = new byte[36];

            //Step1
            var CPR2File = new CPR2();
            // The select command string comes from the CPR2 model; its reply is not checked before
            // reading.
            log.DebugFormat("selecting Card EF -{0}", CPR2File.SelectEFFileCommand);

            scReader.Transmit(SCUtil.ToByteArray(CPR2File.SelectEFFileCommand), out Response);

            log.DebugFormat("selecting SELRODEX Applet-{0} successful", SCUtil.FromByteArray(Response));

            //Step2

            EFData = readBinaryData(0, CPR2File.EFSize);

            CPR2File.parseBytes(EFData);

            // A date is converted only when it has exactly eight characters, read as YYYYMMDD and
            // written as DD/MM/YYYY; any other length leaves the smartcardData field as it was.
            if (CPR2File.CardExpiryDate.Length == 8)
            {
                smartcardData.CardexpiryDate = string.Format("{0}/{1}/{2}", CPR2File.CardExpiryDate.Substring(6, 2), CPR2File.CardExpiryDate.Substring(4, 2), CPR2File.CardExpiryDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardexpiryDate);
            }

            log.DebugFormat("CExDae ={0}", CPR2File.CardIssueDate);
            if (CPR2File.CardIssueDate.Length == 8)
            {
                smartcardData.CardIssueDate = string.Format("{0}/{1}/{2}", CPR2File.CardIssueDate.Substring(6, 2), CPR2File.CardIssueDate.Substring(4, 2), CPR2File.CardIssueDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardIssueDate);
            }
        }
        /// <summary>
        /// Reads the employment file and fills occupation, employer, sponsor and labour force
        /// fields, then adds the labour force names from a lookup.
        /// </summary>
        private void fetchEmploymentInfo()

        {

            string CPR5FilePath = "00A4000C027005";
            if (scReader.Transmit(SCUtil.ToByteArray(CPR5FilePath), out Response) != SCardError.Success)
                log.Debug("Error: Employment EF Was not selected");

            // A READ BINARY at offset 0 with Le 0xF1, sent before the full read through
            // RetrieveFileDataFromCard below.
            string commandMessageLc = "00B00000F1";
            byte[] ReadCommandMessageBytes;

            scReader.Transmit(SCUtil.ToByteArray(commandMessageLc), out ReadCommandMessageBytes);
            var ConStrCPR5File = new byte[] { 0x00, 0xA4, 0x00, 0x04, 0x02, 0x70, 0x05 };
            // The file is selected again with P2 04, and the full content is read using the size
            // from its FCP template.
            byte[] SelCPR5File = RetrieveFileDataFromCard(ConStrCPR5File);
            TLVParser parser = new TLVParser();
            parser.Parse(SelCPR5File);

            smartcardData.OccupationEnglish = parser.GetUtf8StringFromTlv("9F01");
            smartcardData.OccupationArabic = parser.GetUtf8StringFromTlv("9F02");
            smartcardData.EmployerCPR = parser.GetUtf8StringFromTlv("9F03");
            smartcardData.EmploymentNameEnglish = parser.GetUtf8StringFromTlv("9F04");
            smartcardData.EmploymentNameArabic = parser.GetUtf8StringFromTlv("9F05");
            smartcardData.EmployerFlag = parser.GetUtf8StringFromTlv("9F06");
            smartcardData.EmploymentFlag = parser.GetUtf8StringFromTlv("9F07");
            smartcardData.SponserId = parser.GetUtf8StringFromTlv("9F08");
            smartcardData.SponserNameEnglish = parser.GetUtf8StringFromTlv("9F09");
            smartcardData.SponserNameArabic = parser.GetUtf8StringFromTlv("9F10");
            smartcardData.SponserFlag = parser.GetUtf8StringFromTlv("9F11");
            smartcardData.LaborForce = parser.GetUtf8StringFromTlv("9F12");

            // Names are looked up by the labour force value; a non-null result is stored as index
            // 0 for English and index 1 for Arabic.
            string[] lfp = LookupManager.LFPName(smartcardData.LaborForce);
            if (lfp != null)
            {
                smartcardData.MiscellaneousTextData.Add("LfpNameEnglish", lfp[0]);
                smartcardData.MiscellaneousTextData.Add("LfpNameArabic", lfp[1]);
            }
        }

        /// <summary>
        /// Reads the visa and residency file into smartcardData, converting its two dates from
        /// YYYYMMDD to DD/MM/YYYY.
        /// </summary>
        private void fetchImmigrationInfo()
        {


            string CPR7FilePath = "00A4000C027007";
            if (scReader.Transmit(SCUtil.ToByteArray(CPR7FilePath), out Response) != SCardError.Success)
                log.Debug("Visa EF Was not selected");

            var ConStrCPR7File = new byte[] { 0x00, 0xA4, 0x00, 0x04, 0x02, 0x70, 0x07 };
            // RetrieveFileDataFromCard returns null on any failed step; Parse then stores nothing
            // and each field below becomes "N/A".
            byte[] SelCPR7File = RetrieveFileDataFromCard(ConStrCPR7File);


            TLVParser parser = new TLVParser();
            parser.Parse(SelCPR7File);

            smartcardData.VisaNumber = parser.GetUtf8StringFromTlv("9F01");
            string isoVisaExpiryDate = parser.GetUtf8StringFromTlv("9F02");
            // A missing tag yields "N/A", whose length is 3, so the expiry field is then left
            // unset rather than filled.
            if (isoVisaExpiryDate.Length == 8)
                smartcardData.VisaExpiryData = isoVisaExpiryDate.Substring(6, 2) + "/" + isoVisaExpiryDate.Substring(4, 2) + "/" + isoVisaExpiryDate.Substring(0, 4);
            smartcardData.VisaType = parser.GetUtf8StringFromTlv("9F03");
            smartcardData.ResidencyPermitNumber = parser.GetUtf8StringFromTlv("9F04");
            string isoResidentPermitExpiryDate = parser.GetUtf8StringFromTlv("9F05");
            if (isoResidentPermitExpiryDate.Length == 8)
                smartcardData.ResidentPermitExpiryDate = isoResidentPermitExpiryDate.Substring(6, 2) + "/" + isoResidentPermitExpiryDate.Substring(4, 2) + "/" + isoResidentPermitExpiryDate.Substring(0, 4);
            smartcardData.TypeOfResidence = parser.GetUtf8StringFromTlv("9F06");
            // ResidentPermitNo and ResidencyPermitNumber both receive the value of tag 9F04.
            smartcardData.ResidentPermitNo = parser.GetUtf8StringFromTlv("9F04");
        }

        /// <summary>
        /// Reads the passport file with one READ BINARY instead of RetrieveFileDataFromCard, so
        /// only the first bytes of the file are seen.
        /// </summary>
        private void fetchPassportInfo()
        {
            string CPR6FilePath = "00A4000C027006";
            if (scReader.Transmit(SCUtil.ToByteArray(CPR6FilePath), out Response) != SCardError.Success)
                log.Debug("Passport EF Was not selected");

            // Create a big file read command
            string command = "00B0000046";
            // Le 0x46 asks for at most 70 bytes from offset 0; any tag beyond those bytes comes
            // back as "N/A".
            byte[] commandBytes = SCUtil.ToByteArray(command);

            byte[] SelCPR6File;
            // The reply still ends with its two status bytes; Parse steps over bytes that are not
            // 0x9F, so a trailing 90 00 is ignored.
            scReader.Transmit(commandBytes, out SelCPR6File);

            TLVParser parser = new TLVParser();
            parser.Parse(SelCPR6File);

            smartcardData.PassportNumber = parser.GetUtf8StringFromTlv("9F01");
            smartcardData.PassportType = parser.GetUtf8StringFromTlv("9F02");
            smartcardData.PassportSequenceNumber = parser.GetUtf8StringFromTlv("9F03");
            string isoPassportIssueDate = parser.GetUtf8StringFromTlv("9F04");
            // Issue and expiry dates are converted only when exactly eight characters long, as in
            // the other fetch methods.
            if (isoPassportIssueDate.Length == 8)
                smartcardData.PassportIssueDate = isoPassportIssueDate.Substring(6, 2) + "/" + isoPassportIssueDate.Substring(4, 2) + "/" + isoPassportIssueDate.Substring(0, 4);
            string isoPassportExpirydate = parser.GetUtf8StringFromTlv("9F05");
            if (isoPassportExpirydate.Length == 8)
                smartcardData.PassportExpiryDate = isoPassportExpirydate.Substring(6, 2) + "/" + isoPassportExpirydate.Substring(4, 2) + "/" + isoPassportExpirydate.Substring(0, 4);
        }

        /// <summary>
        /// Reads the personal file, fills identity, name, nationality, date and disability fields,
        /// adds country data from a lookup, and builds the English and Arabic full names.
        /// </summary>
        private void fetchPersonalInfo()
        {

            log.Debug("Trying to reset card for read card serial no again...");

            string CPR1SelectFilePath = "00A4000C027001";
            scReader.Transmit(SCUtil.ToByteArray(CPR1SelectFilePath), out Response);

            CPR1 CpR1 = new DataModel.CardV6.CPR1();

            var ConStrCPR1File = new byte[] { 0x00, 0xA4, 0x00, 0x04, 0x02, 0x70, 0x01 };
            // Full read of the personal file: select with P2 04, FCP template, then READ BINARY
            // for the size given there.
            byte[] SelCPR1File = RetrieveFileDataFromCard(ConStrCPR1File);

            TLVParser parser = new TLVParser();
            parser.Parse(SelCPR1File);

            // Twenty-seven tags, from 9F01 to 9F27 in hex, so 9F10 is read right after 9F09 here
            // and 9F0A to 9F0F are not consulted.
            smartcardData.IdNumber = parser.GetUtf8StringFromTlv("9F01");
            smartcardData.docNumber = parser.GetUtf8StringFromTlv("9F02");
            smartcardData.EnglishFirstName = parser.GetUtf8StringFromTlv("9F03");
            smartcardData.EnglishMiddleName2 = parser.GetUtf8StringFromTlv("9F04");
            smartcardData.EnglishMiddleName3 = parser.GetUtf8StringFromTlv("9F05");
            smartcardData.EnglishMiddleName4 = parser.GetUtf8StringFromTlv("9F06");
            smartcardData.EnglishMiddleName5 = parser.GetUtf8StringFromTlv("9F07");
            smartcardData.EnglishLastName = parser.GetUtf8StringFromTlv("9F08");
            smartcardData.ArabicFirstName = parser.GetUtf8StringFromTlv("9F09");
            smartcardData.ArabicMiddleName2 = parser.GetUtf8StringFromTlv("9F10");
            smartcardData.ArabicMiddleName3 = parser.GetUtf8StringFromTlv("9F11");
            smartcardData.ArabicMiddleName4 = parser.GetUtf8StringFromTlv("9F12");
            smartcardData.ArabicMiddleName5 = parser.GetUtf8StringFromTlv("9F13");
            smartcardData.ArabicLastName = parser.GetUtf8StringFromTlv("9F14");
            smartcardData.Gender = parser.GetUtf8StringFromTlv("9F15");
            smartcardData.BirthDate = parser.GetUtf8StringFromTlv("9F16");
            // Card expiry and issue dates are set only from eight-character values; anything else
            // leaves them unset.
            string isoCardExpiryDate = parser.GetUtf8StringFromTlv("9F17");
            if (isoCardExpiryDate.Length == 8)
                smartcardData.CardexpiryDate = isoCardExpiryDate.Substring(6, 2) + "/" + isoCardExpiryDate.Substring(4, 2) + "/" + isoCardExpiryDate.Substring(0, 4);
            string isoCardIssueDate = parser.GetUtf8StringFromTlv("9F18");
            if (isoCardIssueDate.Length == 8)
                smartcardData.CardIssueDate = isoCardIssueDate.Substring(6, 2) + "/" + isoCardIssueDate.Substring(4, 2) + "/" + isoCardIssueDate.Substring(0, 4);
            smartcardData.issuingAuthority = parser.GetUtf8StringFromTlv("9F19");
            smartcardData.NationalityCode = parser.GetUtf8StringFromTlv("9F20");
            smartcardData.IacoNationalityCode = parser.GetUtf8StringFromTlv("9F21");

            smartcardData.disabilityMainCode = parser.GetUtf8StringFromTlv("9F22");
            smartcardData.nationalityArabicLabel = parser.GetUtf8StringFromTlv("9F23");
            smartcardData.nationalityEnglishLabel = parser.GetUtf8StringFromTlv("9F24");
            smartcardData.disabilityCode = parser.GetUtf8StringFromTlv("9F25");
            smartcardData.noFingerReason1 = parser.GetUtf8StringFromTlv("9F26");
            smartcardData.noFingerReason2 = parser.GetUtf8StringFromTlv("9F27");

            // The lookup is keyed by the nationality code. A non-null result is indexed 0 to 5:
            // English and Arabic names, a code, two alpha codes and a flag image.
            object[] country = LookupManager.CountryNameAndIACOCode(smartcardData.NationalityCode);


            if (country != null)
            {
                smartcardData.MiscellaneousTextData.Add("EnglishCountryName", country[0].ToString());
                smartcardData.MiscellaneousTextData.Add("ArabicCountryName", country[1].ToString());
                smartcardData.MiscellaneousTextData.Add("IACOCode", country[2].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha2Code", country[3].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha3Code", country[4].ToString());
                // Index 5 is cast to a byte array; the five text entries are converted with
                // ToString.
                smartcardData.MiscellaneousBinaryData.Add("CountryFlagMini", (byte[])country[5]);
            }



            // Each name part is trimmed at the end and followed by one space when non-empty.
            // Example: "A  ", "", "B" give "A B " before the final Trim. A missing tag contributes
            // "N/A" as a word.
            StringBuilder engFullNameBuilder = new StringBuilder();

            foreach (string s in new string[]{
                smartcardData.EnglishFirstName,
                smartcardData.EnglishMiddleName2,
                smartcardData.EnglishMiddleName3,
                smartcardData.EnglishMiddleName4,
                smartcardData.EnglishMiddleName5,
                smartcardData.EnglishLastName
            })
            {
                log.DebugFormat("ENG Name=[{0}]", s);
                String tmp = s.TrimEnd();
                log.DebugFormat("ENG Name trimed=[{0}]", tmp);
                engFullNameBuilder.Append(string.IsNullOrEmpty(tmp) ? "" : tmp + " ");
                log.DebugFormat("English Name=[{0}]", smartcardData.EnglishFullName);

            }

            // The final Trim removes the space after the last part and any leading spaces of the
            // first one.
            smartcardData.EnglishFullName = engFullNameBuilder.ToString().Trim();
            log.DebugFormat("English Name full=[{0}]", smartcardData.EnglishFullName);

            StringBuilder arbFullNameBuilder = new StringBuilder();

            foreach (string s in new string[]{
                smartcardData.ArabicFirstName,
                smartcardData.ArabicMiddleName2,
                smartcardData.ArabicMiddleName3,
                smartcardData.ArabicMiddleName4,
                smartcardData.ArabicMiddleName5,
                smartcardData.ArabicLastName
            })
            {
                log.DebugFormat("ARA Name=[{0}]", s);
                String tmp = s.TrimEnd();
                log.DebugFormat("ARA Name trimed=[{0}]", tmp);
                arbFullNameBuilder.Append(string.IsNullOrEmpty(tmp) ? "" : tmp + " ");
            }

            // Unlike the English name, no final Trim is applied, so a non-empty Arabic full name
            // ends with one space, e.g. "X Y ".
            smartcardData.ArabicFullName = arbFullNameBuilder.ToString();
            log.DebugFormat("Arabic FullName=[{0}]", smartcardData.ArabicFullName);

            log.DebugFormat("Gender=[{0}]", smartcardData.Gender);

            String birthDate = smartcardData.BirthDate;
            log.DebugFormat("Birth date 1=[{0}]", birthDate);
            // BirthDate is overwritten in place: an eight-character YYYYMMDD value becomes
            // DD/MM/YYYY, and any other value is kept as read.
            if (birthDate.Length == 8)
            {
                smartcardData.BirthDate = string.Format("{0}/{1}/{2}", birthDate.Substring(6, 2), birthDate.Substring(4, 2), birthDate.Substring(0, 4));
                log.DebugFormat("Birth Date={0}", smartcardData.BirthDate);
            }
        }

        private void fetchTrafficInfo()
        {

        }

        /// <summary>
        /// Sends GET DATA (INS CA) with class 0x80, P1 0x9F, P2 0x7F and Le 0x2D, and takes the
        /// serial from a fixed slice of the reply.
        /// </summary>
        private string getCardSerialNumber()
        {
            String cardSerialno = string.Empty;
            CardCommand cmd = new CardCommand();
            cmd.CLA = 0x80;
            cmd.INS = 0xCA;
            cmd.P1 = 0x9F;
            cmd.P2 = 0x7f;
            cmd.Le = 0x2D;

            byte[] ResponseData;

            scReader.Transmit(cmd.GenerateBytes(), out ResponseData);

            // Longer than two bytes means the reply has data besides its status word; otherwise
            // the empty string is returned and ReadCard treats it as a failure.
            if (ResponseData != null && ResponseData.Length > 2)
            {
                // Eight bytes starting at offset 13 of the reply are turned into the serial string
                // by SCUtil.FromByteArray.
                cardSerialno = SCUtil.FromByteArray(ResponseData, 13, 8);
            }

            return cardSerialno;

        }

        /// <summary>
        /// Reads Length bytes from the selected file, starting at Offset, with READ BINARY commands
        /// of at most 255 bytes each. Returns null when a transmit fails or the response processor
        /// rejects a reply; a Length of 0 returns an empty array.
        /// </summary>
        private byte[] readBinaryData(Int32 Offset, Int32 Length)
        {
            byte[] Data;
            CardCommand cmd = new CardCommand();
            byte[] lowAndHighBytes;
            int CommandLength = 0xFF;
            Data = new byte[Length];
            int Count = Offset;

            // First chunk size: 255 for longer reads, otherwise the whole Length.
            if (Length > 255)
                CommandLength = 255;
            else
                CommandLength = Convert.ToInt32(Length);

            // Example with Offset 0 and Length 600: chunks of 255, 255 and 90 bytes, then
            // CommandLength becomes 0 and the loop ends with Count at 600.
            while (CommandLength > 0)
            {
                cmd.Clear();

                cmd.CLA = 0x00;
                cmd.INS = 0xB0;
                // The offset is split by getLowAndHighBytes; element 1 goes into P1 and element 0
                // into P2.
                lowAndHighBytes = this.getLowAndHighBytes(Count);
                cmd.P1 = lowAndHighBytes[1];
                cmd.P2 = lowAndHighBytes[0];
                cmd.Le = CommandLength;

                // The shared response processor is cleared before each chunk so that
                // ParseResponseData only sees the current reply.
                SmartCardResponseData.ClearData();
                if (scReader.Transmit(cmd.GenerateBytes(), out SmartCardResponseData.SCResponseData) != SCardError.Success)
                    return null;

                if (!SmartCardResponseData.ParseResponseData())
                    return null;

                // Count - Offset is the position inside Data, so chunks are stored one after
                // another from index 0 whatever the card offset.
                Array.Copy(SmartCardResponseData.SCResponseData, 0, Data, Count - Offset, CommandLength);
                Count += CommandLength;
                // Remaining bytes are Length minus what has been read; the next chunk is capped at
                // 255.
                CommandLength = Length - (Count - Offset) > 255 ? 255 : (int)(Length - (Count - Offset));
            }
            return Data;

        }

        /// <summary>
        /// Sends a single READ BINARY for Length bytes at Offset, without chunking or status
        /// checks; the raw reply, status word included, is returned in Response.
        /// </summary>
        private void readData(Int32 Offset, Int32 Length, out byte[] Response)
        {
            CardCommand cmd = new CardCommand();
            byte[] lowAndHighBytes;

            cmd.CLA = 0x00;
            cmd.INS = 0xB0;
            lowAndHighBytes = this.getLowAndHighBytes(Offset);
            cmd.P1 = lowAndHighBytes[1];
            cmd.P2 = lowAndHighBytes[0];
            cmd.Le = Length;

            scReader.Transmit(cmd.GenerateBytes(), out Response);
        }



        /// <summary>
        /// Not supported for this card layout.
        /// </summary>
        public override bool performPreciseCaptureAndVerificationMOC(string readerName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported for this card layout.
        /// </summary>
        public override ISmartcardData ReadEstablishedCard(IIsoReader isoReader, string identifiedATRString)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported for this card layout.
        /// </summary>
        public override ISmartcardData ReadEstablishedCard(IIsoReader isoReader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported for this card layout.
        /// </summary>
        public override ISmartcardData ReadInsertedCard()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Looks up the first BER-TLV entry with the given hex tag and decodes its hex value with
        /// HEX2ASCII. Returns the empty string when the tag is absent or when the lookup or
        /// decoding throws, after logging the exception.
        /// </summary>
        private string GetUFT8StringFromTlv(ICollection<BerTlv.Tlv> Tlvs, String HexTag)
        {
            try
            {
                BerTlv.Tlv tlv;
                tlv = Tlvs.Where(x => x.HexTag == HexTag).FirstOrDefault();
                if (tlv != null)
                    return HEX2ASCII(tlv.HexValue);
                else
                    return String.Empty;
            }
            catch (Exception e)
            {
                log.Error(e);
                return String.Empty;
            }
        }
        /// <summary>
        /// Turns each pair of hex digits into one character with that code, so "4142" gives "AB";
        /// each pair maps to a single char, without multi-byte decoding. Null or empty input gives
        /// the empty string.
        /// </summary>
        string HEX2ASCII(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return string.Empty;

            string res = string.Empty;

            for (int a = 0; a < hex.Length; a = a + 2)
            {
                Char c = Convert.ToChar(Convert.ToInt32(hex.Substring(a, 2), 16));
                string s = c.ToString();
                res = res + s;
            }

            return res;
        }



        /// <summary>
        /// Sends readCommand and then follows 61xx replies with GET RESPONSE commands, appending
        /// every raw reply to one list. The result keeps each chunk's own status bytes, e.g. data
        /// with 61 10 followed by 16 data bytes with 90 00.
        /// </summary>
        public byte[] ReadBigData(byte[] readCommand)
        {
            List<byte> completeData = new List<byte>();
            byte[] responseBuffer;
            bool isEndOfData = false;

            log.Debug("Sending initial read command.");
            // The first reply is kept even when it ends with an error status; only the loop below
            // looks at status words.
            scReader.Transmit(readCommand, out responseBuffer);

            if (responseBuffer.Length > 0)
            {
                log.Debug("Received initial response: " + BitConverter.ToString(responseBuffer));
                completeData.AddRange(responseBuffer);
            }
            else
            {
                log.Debug("No data received from the initial command.");
            }

            // Continue reading only if more data is available (SW1=61)
            while (!isEndOfData)
            {
                log.Debug("Checking if more data is available.");
                // A reply not ending in 61xx, including a single 90 00 reply to the first command,
                // makes this return null and ends the loop before any GET RESPONSE is sent.
                byte[] nextReadCommand = GetNextReadCommand(responseBuffer);
                if (nextReadCommand == null)
                {
                    log.Debug("No more data to read, completing the process.");
                    isEndOfData = true;
                    break; // No more data to read or unexpected response, exit the loop
                }

                log.Debug("Sending next read command: " + BitConverter.ToString(nextReadCommand));
                // Each GET RESPONSE asks for the byte count given in SW2 of the previous reply.
                scReader.Transmit(nextReadCommand, out responseBuffer);

                if (responseBuffer.Length > 0)
                {
                    log.Debug("Received response chunk: " + BitConverter.ToString(responseBuffer));
                    completeData.AddRange(responseBuffer);
                }
                else
                {
                    log.Debug("Received an empty response, terminating data collection.");
                }

                // Check if the end of data is indicated (SW1=90, SW2=00)
                if (IsFinalResponse(responseBuffer))
                {
                    log.Debug("Final response received. No more data expected.");
                    isEndOfData = true;
                }
            }

            log.Debug($"Data collection complete. Total data size: {completeData.Count} bytes.");
            return completeData.ToArray();
        }
        /// <summary>
        /// Builds the follow-up command from the last reply's status word: 61xx gives a GET
        /// RESPONSE with Le equal to SW2; every other status, or a reply shorter than two bytes,
        /// gives null.
        /// </summary>
        private byte[] GetNextReadCommand(byte[] lastResponse)
        {
            if (lastResponse.Length >= 2) // Check that response is long enough to include SW1, SW2
            {
                byte sw1 = lastResponse[lastResponse.Length - 2];
                byte sw2 = lastResponse[lastResponse.Length - 1];
                if (sw1 == 0x61)
                {
                    byte remainingLength = sw2; // SW2 indicates how many more bytes to retrieve
                    return CreateGetResponseCommand(remainingLength);
                }
            }
            return null; // Indicate no more commands if no more data or unexpected response
        }

        private byte[] CreateGetResponseCommand(byte remainingLength)
        {
            // GET RESPONSE with CLA 00, P1 and P2 zero, and Le taken from the caller; an Le of
            // 0x00 is sent as is.
            return new byte[] { 0x00, 0xC0, 0x00, 0x00, remainingLength }; // GET RESPONSE command
        }

        /// <summary>
        /// True only when the reply ends in exactly 90 00; shorter replies and any other status
        /// return false.
        /// </summary>
        private bool IsFinalResponse(byte[] response)
        {
            if (response.Length >= 2)
            {
                byte sw1 = response[response.Length - 2];
                byte sw2 = response[response.Length - 1];
                if (sw1 == 0x90 && sw2 == 0x00)
                {
                    return true;
                }
            }
            return false;
        }




        /// <summary>
        /// Walks a byte buffer as a sequence of TLV elements and returns the value of the first one
        /// whose raw tag bytes equal targetTag, or null. Example: 9F 01 02 41 42 with targetTag
        /// {9F, 01} returns {41, 42}.
        /// </summary>
        public static byte[] GetTagValueold(byte[] data, byte[] targetTag)
        {
            // Parsing logic
            int index = 0;
            while (index < data.Length)
            {
                // Extracting tag from TLV
                int startIndex = index;

                int tag = data[index++] & 0xFF;

                // When the low five bits of the first tag byte are all set, one more byte is taken
                // as part of the tag; longer tags are not handled.
                if ((tag & 0x1F) == 0x1F)
                {
                    tag = (tag << 8) | (data[index++] & 0xFF);
                }

                byte[] tagBytes = new byte[index - startIndex];
                Array.Copy(data, startIndex, tagBytes, 0, index - startIndex);

                // Display the extracted tag
                Console.WriteLine("Extracted Tag: " + BitConverter.ToString(tagBytes));

                int currentLength = data[index] & 0xFF;
                // Log the length of the current TLV element
                Console.WriteLine("Extracted length: " + currentLength);
                index++;

                // A length byte above 0x80 means its low seven bits count the length bytes that
                // follow; 0x80 itself is taken as a plain length of 128. Example: 82 01 2C gives
                // 300.
                if (currentLength > 128)
                {
                    Console.WriteLine("Extended length ");
                    int lengthBytes = currentLength & 0x7F;
                    currentLength = 0;
                    for (int i = 0; i < lengthBytes; i++)
                    {
                        currentLength = (currentLength << 8) | (data[index++] & 0xFF);
                    }
                }

                // Extracting value from TLV
                byte[] currentValue = new byte[currentLength];
                // There are no bounds checks, so a buffer that ends inside a tag, length or value
                // stops with an exception from the array access or Array.Copy.
                Array.Copy(data, index, currentValue, 0, currentLength);
                index += currentLength;

                // Check if the extracted tag matches the target tag

                if (tagBytes.SequenceEqual(targetTag))
                {
                    // Display the found tag value
                    Console.WriteLine("Tag value: " + BitConverter.ToString(currentValue));
                    return currentValue;
                }
            }

            return null; // If tag not found
        }

        /// <summary>
        /// Hex text without separators, e.g. {0x9F, 0x01} gives "9F01".
        /// </summary>
        public static string ByteArrayToHexString(byte[] byteArray)
        {
            return BitConverter.ToString(byteArray).Replace("-", string.Empty);
        }






        /// <summary>
        /// Repeats readCommand until a reply ends in 90 00 or comes back empty, appending every raw
        /// reply, status bytes included, to the result.
        /// </summary>
        public byte[] ReadCompleteData(byte[] readCommand)
        {
            List<byte> completeData = new List<byte>();
            byte[] responseBuffer = new byte[256];
            bool isMoreDataAvailable = false;

            do
            {
                // Send the read command
                scReader.Transmit(readCommand, out responseBuffer);

                // Check response
                if (responseBuffer.Length == 0)
                {
                    log.Debug("No data received from card.");
                    break;
                }

                // Add response data to completeData
                completeData.AddRange(responseBuffer);

                // The flag is set on 90 00 and ends the do-while loop.
                if (BitConverter.ToString(new byte[] { responseBuffer[responseBuffer.Length - 2], responseBuffer[responseBuffer.Length - 1] }) == "90-00")
                {
                    isMoreDataAvailable = true;
                }
                else
                {
                    // For any other status the same command is sent again with its last byte
                    // replaced by the length of this reply.
                    readCommand = PrepareNextReadCommand(readCommand, responseBuffer);
                }

            } while (!isMoreDataAvailable);

            return completeData.ToArray();
        }
        /// <summary>
        /// Copies the command and sets its last byte to the length of the previous reply, status
        /// bytes included; a 10-byte reply gives 0x0A, and lengths over 255 keep only their low
        /// byte.
        /// </summary>
        private byte[] PrepareNextReadCommand(byte[] readCommand, byte[] responseBuffer)
        {
            // Clone the original command and adjust the command for the next chunk
            byte[] nextReadCommand = new byte[readCommand.Length];
            Array.Copy(readCommand, nextReadCommand, readCommand.Length);

            nextReadCommand[readCommand.Length - 1] = (byte)(responseBuffer.Length); // Length of data received

            return nextReadCommand;
        }



        /// <summary>
        /// TLV search like GetTagValueold, with bounds checks and logging. The tag is compared as
        /// BitConverter.GetBytes of an int, four bytes in machine order, so on little-endian hosts
        /// tag 9F01 is 01-9F-00-00 and targetTag must be passed in that form to match.
        /// </summary>
        public byte[] GetTagValue(byte[] data, byte[] targetTag)
        {
            int index = 0;
            byte[] tagBytes = null;
            while (index < data.Length)
            {
                int startIndex = index;
                int tag = data[index++] & 0xFF;

                // Handle extended tags if applicable
                if ((tag & 0x1F) == 0x1F)
                {
                    // A two-byte tag cut off at the end of the buffer stops the search, and the
                    // method returns null.
                    if (index < data.Length)
                    {
                        tag = (tag << 8) | (data[index++] & 0xFF);
                    }
                    else
                    {
                        log.Debug("Insufficient data for multi-byte tag. Breaking.");
                        break;
                    }
                }

                // Log the tag
                tagBytes = BitConverter.GetBytes(tag);
                log.Debug("Extracted Tag: " + BitConverter.ToString(tagBytes));

                // No byte left for the length also stops the search with null.
                if (index >= data.Length)
                {
                    log.Debug("Not enough data to read length. Breaking.");
                    break;
                }
                int currentLength = data[index++] & 0xFF;
                log.Debug($"Extracted length: {currentLength}");

                // Handle length extensions if applicable
                if (currentLength > 128)
                {
                    // Long-form length: the low seven bits give how many big-endian length bytes
                    // follow; these reads are not bounds-checked.
                    int lengthBytes = currentLength & 0x7F;
                    currentLength = 0;
                    for (int i = 0; i < lengthBytes; i++)
                    {
                        currentLength = (currentLength << 8) | (data[index++] & 0xFF);
                    }
                    log.Debug($"Extended length detected, new length: {currentLength}");
                }

                // Check if the tag matches the target
                if (ArraysEqual(tagBytes, targetTag))
                {
                    log.Debug($"Found tag {BitConverter.ToString(tagBytes)} at index {startIndex}. Length: {currentLength}");
                    // Ensure the value is within the data bounds
                    if (index + currentLength <= data.Length)
                    {
                        byte[] valueBytes = new byte[currentLength];
                        Array.Copy(data, index, valueBytes, 0, currentLength);
                        log.Debug("Tag " + BitConverter.ToString(tagBytes) + " value: " + BitConverter.ToString(valueBytes));
                        return valueBytes;
                    }
                    else
                    {
                        log.Debug("Not enough data to read value for tag " + BitConverter.ToString(tagBytes) + ".");
                        return null;
                    }
                }

                // A non-matching element is skipped by its length; a length running past the end
                // makes the while condition false and ends with null.
                index += currentLength; // Advance to next TLV
            }

            log.Debug("Tag not found.");
            return null;
        }

        /// <summary>
        /// Equal only when both arrays have the same length and the same bytes at each index.
        /// </summary>
        private bool ArraysEqual(byte[] arr1, byte[] arr2)
        {
            if (arr1.Length != arr2.Length)
                return false;
            for (int i = 0; i < arr1.Length; i++)
            {
                if (arr1[i] != arr2[i])
                    return false;
            }
            return true;
        }


        /// <summary>
        /// True only when the reply ends with SW1 0x61; replies shorter than two bytes give false
        /// after a warning.
        /// </summary>
        private bool IsMoreDataAvailable(byte[] response)
        {
            log.DebugFormat("Received response with length: {0}", response.Length);

            // Ensure the response is at least 2 bytes to read SW1 and SW2
            if (response.Length < 2)
            {
                // The response does not contain necessary status information
                log.Warn("Response is too short to check SW1 and SW2.");
                return false;
            }

            byte sw1 = response[response.Length - 2]; // Second-last byte of the response
            byte sw2 = response[response.Length - 1]; // Last byte of the response

            // Log both SW1 and SW2 in hexadecimal format for clarity
            log.DebugFormat("SW1 = 0x{0:X2}, SW2 = 0x{1:X2}", sw1, sw2);

            // Check if SW1 indicates additional data is available
            // According to ISO/IEC 7816-4, SW1 = 0x61 generally indicates that more data is available
            return sw1 == 0x61;
        }






        /// <summary>
        /// Selects one file, fetches its FCP template with GET RESPONSE, takes the file size from
        /// the 81 02 element and then collects the data with further GET RESPONSE commands. Returns
        /// null when a step fails or the size is 0.
        /// </summary>
        public byte[] RetrieveCardData()
        {
            // This select uses P2 00, unlike the P2 04 selects passed to RetrieveFileDataFromCard.
            byte[] selectFile = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x70, 0x02 };
            byte[] response = null;

            // Select the file to get the metadata.
            if (scReader.TransmitV3(selectFile, out response) != SCardError.Success || response == null || response.Length < 2)

            {
                log.Error("Failed to select file or get the metadata.");
                log.ErrorFormat("Response: {0}", response == null ? "null" : System.BitConverter.ToString(response));
                return null;
            }
            log.Debug("Select File Response: " + BitConverter.ToString(response));

            // The last byte of the select reply, SW2, is used as the GET RESPONSE length without
            // checking SW1.
            int remainingBytes = response[response.Length - 1];
            log.Debug("SW2 indicates the number of bytes to retrieve: " + remainingBytes.ToString());

            byte[] getResponse = new byte[] { 0x00, 0xC0, 0x00, 0x00, (byte)remainingBytes };
            byte[] fcpTemplateResponse = null;

            // Retrieve the FCP Template
            if (scReader.TransmitV3(getResponse, out fcpTemplateResponse) != SCardError.Success || fcpTemplateResponse == null || fcpTemplateResponse.Length < 2)

            {
                log.Error("Failed to retrieve FCP template.");
                log.ErrorFormat("Response: {0}", fcpTemplateResponse == null ? "null" : BitConverter.ToString(fcpTemplateResponse));
                return null;
            }
            log.Debug("FCP Template Response: " + System.BitConverter.ToString(fcpTemplateResponse));

            // Parse FCP Template for file size
            int fileSize = ExtractFileSizeFromFCP(fcpTemplateResponse);
            // A missing 81 02 pair and a recorded size of 0 both give 0 and both end here with
            // null.
            if (fileSize == 0)
            {
                log.Error("Failed to extract the file size from the FCP template.");
                return null;
            }
            log.DebugFormat("File size extracted from FCP template: {0} bytes.", fileSize);

            // Retrieve the file data in chunks until the full size is read.
            return RetrieveFileData(fileSize);
        }

        /// <summary>
        /// Scans for the first byte pair 81 02 and reads the next two bytes as a big-endian size;
        /// for example 81 02 02 58 gives 600. Returns 0 when no pair is found.
        /// </summary>
        private int ExtractFileSizeFromFCP(byte[] fcpTemplate)
        {
            // The file size is read from the two bytes following tag 81 with length 02.
            for (int i = 0; i < fcpTemplate.Length - 1; i++)
            {
                if (fcpTemplate[i] == 0x81 && fcpTemplate[i + 1] == 0x02)
                {
                    return (fcpTemplate[i + 2] << 8) + fcpTemplate[i + 3];
                }
            }
            return 0;  // Return 0 as an error value
        }

        /// <summary>
        /// Data is taken with GET RESPONSE in chunks of at most 256 bytes, and the offset moves on
        /// by the data bytes of each reply, its status word left off.
        /// </summary>
        private byte[] RetrieveFileData(int fileSize)
        {
            byte[] data = new byte[fileSize];
            int offset = 0;

            while (offset < fileSize)
            {
                // Example with fileSize 600 and full replies: GET RESPONSE for 256, 256 and 88
                // bytes. A chunk of 256 is sent as Le byte 0x00.
                int chunkSize = Math.Min(256, fileSize - offset);
                byte[] readCommand = new byte[] { 0x00, 0xC0, 0x00, 0x00, (byte)chunkSize };
                byte[] readResponse = null;

                // A failed chunk ends the loop; the array is still returned, with the unread tail
                // left as zero bytes.
                if (scReader.TransmitV3(readCommand, out readResponse) != SCardError.Success || readResponse == null || readResponse.Length <= 2)
                {
                    log.Error("Failed to retrieve file chunk.");
                    log.ErrorFormat("Response: {0}", readResponse == null ? "null" : BitConverter.ToString(readResponse));
                    break;
                }

                log.Debug("Retrieved chunk: " + BitConverter.ToString(readResponse));

                // Copy retrieved data chunk to the main data array
                Array.Copy(readResponse, 0, data, offset, readResponse.Length - 2);
                offset += readResponse.Length - 2;
            }

            return data;
        }

        /// <summary>
        /// Sends the select command and returns its reply only when the first byte is 0x61, i.e.
        /// the card answered with a status word announcing data to fetch; any other reply gives
        /// null.
        /// </summary>
        private byte[] SelectFile(byte[] selectFileCommand)
        {
            log.Debug("Entering SelectFile method.");

            byte[] selectFileResponse = null;
            if (scReader.TransmitV3(selectFileCommand, out selectFileResponse) != SCardError.Success || selectFileResponse == null || selectFileResponse.Length < 2)
            {
                log.Error("Failed to select file.");
                return null;
            }

            if (selectFileResponse[0] == 0x61)
            {
                return selectFileResponse;
            }
            else
            {
                log.Error("Unexpected response: " + BitConverter.ToString(selectFileResponse));
                return null;
            }
        }

        /// <summary>
        /// Fetches the FCP template with GET RESPONSE using the length announced by the select. The
        /// raw reply, status bytes included, is returned; an empty or failed reply gives null.
        /// </summary>
        private byte[] GetFCPTemplate(int totalLength)
        {
            byte[] getResponseCommand = new byte[] { 0x00, 0xC0, 0x00, 0x00, (byte)totalLength };
            byte[] fcpTemplateResponse = null;

            if (scReader.TransmitV3(getResponseCommand, out fcpTemplateResponse) != SCardError.Success || fcpTemplateResponse == null || fcpTemplateResponse.Length == 0)
            {
                return null;
            }

            return fcpTemplateResponse;
        }

        /// <summary>
        /// Takes the first byte equal to 0x81 anywhere in the reply as the size tag, reads the next
        /// byte as the number of size bytes, and combines those bytes big-endian. Returns -1 when
        /// no 0x81 byte exists or the size bytes run past the reply.
        /// </summary>
        private int GetFileSizeFromFCPTemplate(byte[] fcpTemplateResponse)
        {
            int sizeIndex = Array.IndexOf(fcpTemplateResponse, (byte)0x81);
            if (sizeIndex >= 0)
            {
                int lengthOfValue = fcpTemplateResponse[sizeIndex + 1];
                if (sizeIndex + 2 + lengthOfValue > fcpTemplateResponse.Length)
                {
                    log.Error("File size length is out of bounds.");
                    return -1;
                }

                byte[] fileSizeBytes = new byte[lengthOfValue];
                Array.Copy(fcpTemplateResponse, sizeIndex + 2, fileSizeBytes, 0, lengthOfValue);

                int fileSize = 0;
                for (int i = 0; i < lengthOfValue; i++)
                {
                    // Example: 81 02 02 58 gives lengthOfValue 2 and size 0x0258, which is 600; a
                    // length byte of 0 gives size 0.
                    fileSize = (fileSize << 8) | fileSizeBytes[i];
                }
                return fileSize;
            }

            return -1;
        }

        /// <summary>
        /// Reads totalFileSize bytes with READ BINARY from offset 0 onwards, stopping at the first
        /// failed transmit or non-9000 status. The returned buffer always has the full size; bytes
        /// not read stay zero.
        /// </summary>
        private byte[] RetrieveFullFileData(int totalFileSize)
        {
            byte[] fullData = new byte[totalFileSize];
            int fileOffset = 0;
            int maxChunkSize = 0x100;

            log.Debug("Starting to retrieve file data in chunks.");

            while (fileOffset < totalFileSize)
            {
                // maxChunkSize starts at 256 and is overwritten here, so it can only shrink. For
                // 600 bytes the requests are 256, 256 and 88; 256 is sent as Le byte 0x00.
                maxChunkSize = Math.Min(maxChunkSize, totalFileSize - fileOffset);
                // P1 holds the high byte and P2 the low byte of the current offset, e.g. offset
                // 512 gives P1 0x02, P2 0x00.
                byte[] readCommand = new byte[] { 0x00, 0xB0, (byte)(fileOffset >> 8), (byte)(fileOffset & 0xFF), (byte)maxChunkSize };
                byte[] readResponse = null;

                if (scReader.TransmitV3(readCommand, out readResponse) != SCardError.Success || readResponse == null || readResponse.Length < 2)
                {
                    log.Error("Failed to retrieve file chunk. Response: " + (readResponse == null ? "null" : BitConverter.ToString(readResponse)));
                    break;
                }

                byte sw1 = readResponse[readResponse.Length - 2];
                byte sw2 = readResponse[readResponse.Length - 1];
                // Any status other than 90 00 stops the loop and returns what has been read so
                // far.
                if (sw1 != 0x90 || sw2 != 0x00)
                {
                    log.Error(string.Format("Error in Read command: {0:X2}{1:X2}", sw1, sw2));
                    break;
                }

                // The offset advances by the data bytes actually received, without the two status
                // bytes, so a short reply is followed by a request for the rest.
                Array.Copy(readResponse, 0, fullData, fileOffset, readResponse.Length - 2);
                fileOffset += (readResponse.Length - 2);

                if (fileOffset == totalFileSize)
                {
                    log.Debug("All file data has been successfully retrieved.");
                }
            }

            return fullData;
        }

        /// <summary>
        /// Full read of one file: SelectFile must answer 61xx, GetFCPTemplate fetches that many
        /// bytes, the size comes from the template, and RetrieveFullFileData reads the body.
        /// Returns null when any of the first three steps fails. The fetch methods call it after
        /// ReadCard's setup commands.
        /// </summary>
        public byte[] RetrieveFileDataFromCard(byte[] selectFileCommand)
        {
            log.Debug("Entering RetrieveFileDataFromCard method.");

            byte[] selectFileResponse = SelectFile(selectFileCommand);
            if (selectFileResponse == null)
            {
                log.Error("Failed to select file.");
                return null;
            }

            // Byte 1 of the 61xx select reply is SW2, the length of the FCP template to fetch.
            int fcpSize = selectFileResponse[1];

            byte[] fcpTemplateResponse = GetFCPTemplate(fcpSize);
            if (fcpTemplateResponse == null)
            {
                log.Error("Failed to retrieve FCP template.");
                return null;
            }

            int totalFileSize = GetFileSizeFromFCPTemplate(fcpTemplateResponse);
            if (totalFileSize == -1)
            {
                log.Error("Failed to retrieve file size.");
                return null;
            }

            log.Debug("About to call RetrieveFullFileData");
            return RetrieveFullFileData(totalFileSize);
        }

        /// <summary>
        /// One READ BINARY from offset 0 with Le 0xF1; returns the raw reply, status bytes
        /// included, or an empty array when the transmit fails or returns nothing.
        /// </summary>
        private byte[] GetTLVData()
        {
            byte[] commandApdu = new byte[] { 0x00, 0xB0, 0x00, 0x00, 0xF1 };
            byte[] responseBuffer = null;

            // Check if the APDU command was successful
            if (scReader.Transmit(commandApdu, out responseBuffer) == SCardError.Success && responseBuffer != null && responseBuffer.Length > 0)
            {
                log.Debug("Received TLV data: " + BitConverter.ToString(responseBuffer));
                return responseBuffer;
            }
            else
            {
                log.Error("Failed to retrieve TLV data.");
                return new byte[0];
            }
        }

        /// <summary>
        /// Reads a length from byte 2 of a TLV buffer: when it is 0x82, the next two bytes form a
        /// big-endian length, so 82 01 2C gives 300; otherwise byte 2 itself is the length.
        /// </summary>
        private int ExtractLengthFromTLV(byte[] tlvData)
        {
            if (tlvData.Length >= 3 && tlvData[2] == 0x82)
            {
                return (tlvData[3] << 8) + tlvData[4];
            }
            return tlvData[2];
        }

        /// <summary>
        /// Copies a five-byte read command and sets P1 and P2 to the high and low offset bytes and
        /// Le to the chunk size; offset 300 gives P1 0x01, P2 0x2C. Chunk sizes above 255 keep only
        /// their low byte.
        /// </summary>
        private byte[] UpdateReadCommandWithOffset(byte[] originalCommand, int offset, int chunkSize)
        {
            byte[] updatedCommand = new byte[originalCommand.Length];
            Array.Copy(originalCommand, updatedCommand, originalCommand.Length);
            updatedCommand[2] = (byte)((offset >> 8) & 0xFF);
            updatedCommand[3] = (byte)(offset & 0xFF);
            updatedCommand[4] = (byte)chunkSize;
            return updatedCommand;
        }
        /// <summary>
        /// Builds a new five-byte READ BINARY command; as in UpdateReadCommandWithOffset, a
        /// chunkSize of 256 becomes Le 0x00.
        /// </summary>
        public byte[] GetReadCommand(int offset, int chunkSize)
        {
            byte[] commandApdu = new byte[5];
            commandApdu[0] = 0x00; // CLA
            commandApdu[1] = 0xB0; // INS for Read Binary
            commandApdu[2] = (byte)((offset >> 8) & 0xFF); // P1, the offset's high byte
            commandApdu[3] = (byte)(offset & 0xFF); // P2, the offset's low byte
            commandApdu[4] = (byte)chunkSize; // Le (Length of expected response)

            // Log the command APDU as a single hex string
            log.DebugFormat("Sending APDU Command: {0}", BitConverter.ToString(commandApdu));

            return commandApdu;
        }

        /// <summary>
        /// Decodes any image format Magick.NET recognizes from the bytes and writes it back as JPEG
        /// into a new array; the MagickImage and the stream are disposed when the method returns.
        /// </summary>
        public static byte[] ConvertJP2ToJPEG(byte[] jp2ImageBytes)
        {
            using (var image = new MagickImage(jp2ImageBytes))
            {
                // Set the output format to JPEG
                image.Format = MagickFormat.Jpeg;

                // Save the image to a memory stream
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    image.Write(memoryStream);

                    // Convert memory stream back to byte array
                    return memoryStream.ToArray();
                }
            }
        }



        /// <summary>
        /// One parsed element; Length is a single byte, matching the one-byte lengths that
        /// TLVParser.Parse reads.
        /// </summary>
        public class TLV
        {
            public byte[] Tag { get; set; }
            public byte Length { get; set; }
            public byte[] Value { get; set; }
        }
        /// <summary>
        /// Turns a file's bytes into a tag-indexed dictionary and hands values back as UTF-8
        /// strings. Each fetch method uses a new instance, since Parse only adds to the dictionary
        /// and never clears it.
        /// </summary>
        public class TLVParser
        {
            /// <summary>
            /// Keys are tag bytes in BitConverter.ToString form, e.g. "9F-01".
            /// </summary>
            private Dictionary<string, TLV> _tlvDictionary;

            public TLVParser()
            {
                _tlvDictionary = new Dictionary<string, TLV>();
            }

            /// <summary>
            /// Position of the first byte pair 9F 01 in the buffer, or -1; Parse ignores every byte
            /// before it.
            /// </summary>
            private int FindStartIndex(byte[] data)
            {
                for (int i = 0; i < data.Length - 1; i++)
                {
                    if (data[i] == 0x9F && data[i + 1] == 0x01)
                    {
                        return i;  // Return index if found the 9F01 tag
                    }
                }
                return -1;  // Return -1 if not found
            }

            /// <summary>
            /// Reads elements with a two-byte 9F tag and a one-byte length from the first 9F 01
            /// onwards. Example: 6F 05 9F 01 02 41 42 9F 02 00 90 00 stores "9F-01" as "AB" and
            /// "9F-02" as an empty value; the trailing 90 00 is skipped.
            /// </summary>
            public void Parse(byte[] data)
            {
                // A file that could not be read (null) stores nothing, as a missing 9F01 does.
                int start = data == null ? -1 : FindStartIndex(data);
                if (start == -1)
                {
                    // Start tag (9F01) not found
                    return;
                }

                int index = start;
                while (index < data.Length)
                {
                    if (index + 2 > data.Length) // Ensure there are at least 2 bytes for the tag check
                        break;

                    byte[] tag;
                    byte length;

                    // Handle 9F tags separately
                    if (data[index] == 0x9F)
                    {
                        // A 9F byte with no room for the second tag byte and the length ends
                        // parsing; elements already stored are kept.
                        if (index + 2 >= data.Length) // Ensure there are bytes for the second part of the 9F tag and the length
                            break;

                        tag = new byte[] { data[index], data[index + 1] };
                        // Length is a single byte with no long form, so a length byte of 0x81
                        // means 129 value bytes.
                        length = data[index + 2];
                    }
                    else
                    {
                        // Bytes that do not start a 9F tag are stepped over one at a time, which
                        // is how status bytes and other tags are passed by.
                        index++; // Move on if it's not a 9F tag
                        continue;
                    }

                    // A value running past the end of the buffer stops parsing; that element and
                    // any after it are not stored.
                    if (index + tag.Length + 1 + length > data.Length) // Ensure there's enough data for the value
                        break;

                    byte[] value = new byte[length];
                    Array.Copy(data, index + tag.Length + 1, value, 0, length);

                    string tagHex = BitConverter.ToString(tag); // Convert the tag to a string representation

                    if (IsValidTag(tag))
                    {
                        // A tag that appears twice keeps the value of its last occurrence.
                        _tlvDictionary[tagHex] = new TLV { Tag = tag, Length = length, Value = value };
                    }

                    index += tag.Length + 1 + length;
                }
            }

            /// <summary>
            /// Finds the first 0x04 element after an optional 5F06 header and returns its value, or
            /// null when it is absent or its value runs past the end of the buffer.
            /// </summary>
            public byte[] ParsePhotoOld(byte[] data)
            {
                int index = 0;
                byte[] tagValue = null;

                while (index < data.Length)
                {
                    if (index + 2 > data.Length)
                        break;

                    // The 5F06 header is skipped as tag plus two length bytes without skipping its
                    // content, so the scan carries on right after those four bytes.
                    if (data[index] == 0x5F && index + 1 < data.Length && data[index + 1] == 0x06)
                    {
                        // Skip the global tag 5F06
                        int globalTagLength = (data[index + 2] << 8) | data[index + 3];
                        log.Debug($"Found global tag 5F06 with length {globalTagLength}");
                        index += 4; // Move past the global tag and its length
                        continue;
                    }

                    if (index < data.Length && data[index] == 0x04)
                    {
                        byte tag = data[index];
                        byte length = data[index + 1];

                        // Extended length handling
                        if (length > 128)
                        {
                            // Any length byte above 0x80 is followed here by two big-endian length
                            // bytes.
                            int extendedLength = (data[index + 2] << 8) | data[index + 3];
                            log.Debug($"Extended length for tag 0x04: {extendedLength}");
                            if (index + 4 + extendedLength <= data.Length)
                            {
                                tagValue = new byte[extendedLength];
                                Array.Copy(data, index + 4, tagValue, 0, extendedLength);
                                log.Debug("Found Tag 0x04, Value: " + BitConverter.ToString(tagValue));
                                break;
                            }
                            else
                            {
                                log.Debug("Not enough data for tag 0x04 extended value. Expected length: " + extendedLength + ", available data: " + (data.Length - (index + 4)));
                                break;
                            }
                        }

                        // Fixed length handling
                        int fixedLength = (int)length;
                        // Short form: the length byte itself is the value size; a truncated value
                        // gives null.
                        if (index + 2 + fixedLength <= data.Length)
                        {
                            tagValue = new byte[fixedLength];
                            Array.Copy(data, index + 2, tagValue, 0, fixedLength);
                            log.Debug("Found Tag 0x04, Value: " + BitConverter.ToString(tagValue));
                            break;
                        }
                        else
                        {
                            log.Debug("Not enough data for tag 0x04 value.");
                            break;
                        }
                    }

                    index++; // Move to the next byte if it's not a 0x04 tag
                }

                return tagValue; // Will return null if 0x04 tag wasn't found or other conditions weren't met
            }


            /// <summary>
            /// Same search as ParsePhotoOld, but a value that runs past the end is cut off and the
            /// available bytes are returned. Example: 5F 06 xx xx 04 82 12 34 followed by data
            /// gives a 0x1234, that is 4660, byte value starting at index 8.
            /// </summary>
            public byte[] ParsePhoto(byte[] data)
            {
                int index = 0;
                byte[] tagValue = null;

                while (index < data.Length)
                {
                    // Ensure that we have at least 2 bytes (tag + length) to proceed
                    if (index + 2 > data.Length)
                    {
                        log.Debug("Not enough data to read tag and length. Breaking out of parsing.");
                        break;
                    }

                    // Only the four header bytes are skipped; the two length bytes are read but do
                    // not move the index further.
                    if (data[index] == 0x5F && index + 1 < data.Length && data[index + 1] == 0x06)
                    {
                        // Skip the global tag 5F06
                        byte globalTagLengthHigh = data[index + 2];
                        byte globalTagLengthLow = data[index + 3];
                        index += 4;
                        continue;
                    }

                    // Detect and process the 0x04 tag
                    if (index < data.Length && data[index] == 0x04)
                    {
                        byte tag = data[index];
                        byte length = data[index + 1];

                        // Extended length handling
                        if (length > 128)
                        {
                            // Long form: the two bytes after the length byte give the value size,
                            // big-endian.
                            int extendedLength = (data[index + 2] << 8) | data[index + 3];

                            if (index + 4 + extendedLength <= data.Length)
                            {
                                tagValue = new byte[extendedLength];
                                Array.Copy(data, index + 4, tagValue, 0, extendedLength);
                                break;
                            }
                            else
                            {
                                // If we don't have enough data, we take whatever is available
                                int availableData = data.Length - (index + 4);
                                // When the card data is shorter than announced, the remaining
                                // bytes are returned instead of null, so a partial image may reach
                                // ConvertJP2ToJPEG.
                                tagValue = new byte[availableData];
                                Array.Copy(data, index + 4, tagValue, 0, availableData);
                                break;
                            }
                        }

                        // Fixed length handling
                        int fixedLength = (int)length;
                        if (index + 2 + fixedLength <= data.Length)
                        {
                            tagValue = new byte[fixedLength];
                            Array.Copy(data, index + 2, tagValue, 0, fixedLength);
                            break;
                        }
                        else
                        {
                            // If we don't have enough data, we take whatever is available
                            int availableData = data.Length - (index + 2);
                            tagValue = new byte[availableData];
                            Array.Copy(data, index + 2, tagValue, 0, availableData);
                            break;
                        }
                    }

                    index++; // Move to the next byte if it's not a 0x04 tag
                }

                return tagValue; // Will return null if 0x04 tag wasn't found or other conditions weren't met
            }
            /// <summary>
            /// Same as ParsePhoto, except that the header skipped is 5F07.
            /// </summary>
            public byte[] ParseSignature(byte[] data)
            {
                int index = 0;
                byte[] tagValue = null;

                while (index < data.Length)
                {
                    // Ensure that we have at least 2 bytes (tag + length) to proceed
                    if (index + 2 > data.Length)
                    {
                        log.Debug("Not enough data to read tag and length. Breaking out of parsing.");
                        break;
                    }

                    // The 5F07 header bytes are skipped exactly as 5F06 is in ParsePhoto.
                    if (data[index] == 0x5F && index + 1 < data.Length && data[index + 1] == 0x07)
                    {
                        // Skip the global tag 5F07
                        byte globalTagLengthHigh = data[index + 2];
                        byte globalTagLengthLow = data[index + 3];
                        index += 4;
                        continue;
                    }

                    // Detect and process the 0x04 tag
                    if (index < data.Length && data[index] == 0x04)
                    {
                        byte tag = data[index];
                        byte length = data[index + 1];

                        // Extended length handling
                        if (length > 128)
                        {
                            int extendedLength = (data[index + 2] << 8) | data[index + 3];

                            if (index + 4 + extendedLength <= data.Length)
                            {
                                tagValue = new byte[extendedLength];
                                Array.Copy(data, index + 4, tagValue, 0, extendedLength);
                                break;
                            }
                            else
                            {
                                // If we don't have enough data, we take whatever is available
                                int availableData = data.Length - (index + 4);
                                tagValue = new byte[availableData];
                                Array.Copy(data, index + 4, tagValue, 0, availableData);
                                break;
                            }
                        }

                        // Fixed length handling
                        int fixedLength = (int)length;
                        if (index + 2 + fixedLength <= data.Length)
                        {
                            tagValue = new byte[fixedLength];
                            Array.Copy(data, index + 2, tagValue, 0, fixedLength);
                            break;
                        }
                        else
                        {
                            // If we don't have enough data, we take whatever is available
                            int availableData = data.Length - (index + 2);
                            tagValue = new byte[availableData];
                            Array.Copy(data, index + 2, tagValue, 0, availableData);
                            break;
                        }
                    }

                    index++; // Move to the next byte if it's not a 0x04 tag
                }

                return tagValue; // Will return null if 0x04 tag wasn't found or other conditions weren't met
            }

            /// <summary>
            /// Same as ParsePhoto, except that the header skipped is 5F00.
            /// </summary>
            public byte[] ParseCardHolderdata(byte[] data)
            {
                int index = 0;
                byte[] tagValue = null;

                while (index < data.Length)
                {
                    // Ensure that we have at least 2 bytes (tag + length) to proceed
                    if (index + 2 > data.Length)
                    {
                        break;
                    }

                    // The 5F00 header is passed over by its four tag and length bytes only.
                    if (data[index] == 0x5F && index + 1 < data.Length && data[index + 1] == 0x00)
                    {
                        // Skip the global tag 5F00
                        byte globalTagLengthHigh = data[index + 2];
                        byte globalTagLengthLow = data[index + 3];
                        index += 4;
                        continue;
                    }

                    // Detect and process the 0x04 tag
                    if (index < data.Length && data[index] == 0x04)
                    {
                        byte tag = data[index];
                        byte length = data[index + 1];

                        // Extended length handling
                        if (length > 128)
                        {
                            int extendedLength = (data[index + 2] << 8) | data[index + 3];

                            if (index + 4 + extendedLength <= data.Length)
                            {
                                tagValue = new byte[extendedLength];
                                Array.Copy(data, index + 4, tagValue, 0, extendedLength);
                                break;
                            }
                            else
                            {
                                // If we don't have enough data, we take whatever is available
                                int availableData = data.Length - (index + 4);
                                tagValue = new byte[availableData];
                                Array.Copy(data, index + 4, tagValue, 0, availableData);
                                break;
                            }
                        }

                        // Fixed length handling
                        int fixedLength = (int)length;
                        if (index + 2 + fixedLength <= data.Length)
                        {
                            tagValue = new byte[fixedLength];
                            Array.Copy(data, index + 2, tagValue, 0, fixedLength);
                            break;
                        }
                        else
                        {
                            // If we don't have enough data, we take whatever is available
                            int availableData = data.Length - (index + 2);
                            tagValue = new byte[availableData];
                            Array.Copy(data, index + 2, tagValue, 0, availableData);
                            break;
                        }
                    }

                    index++; // Move to the next byte if it's not a 0x04 tag
                }

                return tagValue; // Will return null if 0x04 tag wasn't found or other conditions weren't met
            }




            /// <summary>
            /// Converts hex text to bytes two digits at a time, e.g. "9F01" gives {0x9F, 0x01};
            /// odd-length text throws at the last Substring.
            /// </summary>
            private byte[] ConvertHexToBytes(string hex)
            {
                int numberChars = hex.Length;
                byte[] bytes = new byte[numberChars / 2];
                for (int i = 0; i < numberChars; i += 2)
                    bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
                return bytes;
            }

            /// <summary>
            /// Returns the UTF-8 text of a stored tag, "N/A" when the tag is not stored, and null
            /// when converting the tag text throws. "N/A" has three characters, which is why the
            /// callers' eight-character date checks leave missing dates unset.
            /// </summary>
            public string GetUtf8StringFromTlv(string tagHex)
            {
                try
                {
                    // Convert the Tag from a hex string to its byte representation
                    string tagHexInBytes = BitConverter.ToString(ConvertHexToBytes(tagHex));

                    // The hex tag is reformatted with dashes first, so "9F01" becomes "9F-01" to
                    // match the keys written by Parse.
                    if (_tlvDictionary.ContainsKey(tagHexInBytes))
                    {
                        TLV tlv = _tlvDictionary[tagHexInBytes];
                        return Encoding.UTF8.GetString(tlv.Value);
                    }
                    else
                    {
                        return "N/A";  // Return "N/A" if the TLV isn't found
                    }
                }
                catch (Exception)
                {
                    return null;  // Return null if there was an error
                }
            }

            /// <summary>
            /// True for two-byte tags whose first byte is 0x9F; Parse only builds such tags, so
            /// each one it reads passes.
            /// </summary>
            private bool IsValidTag(byte[] tag)
            {
                if (tag.Length == 2 && tag[0] == 0x9F)
                {
                    return true;
                }

                return false;
            }
        }



    }
}
