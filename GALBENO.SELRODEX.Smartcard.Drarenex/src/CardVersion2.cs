/*
 * Reads a version 2 identity card through a PC/SC reader and fills a fresh SmartcardData with its
 * contents. ReadCard connects and sends three selection commands in a fixed order, reading the
 * serial number between the first two. It then calls the fetch methods. Each of these selects one
 * card file, reads it with readBinaryData, hands the bytes to a memory-map object and copies that
 * object's properties into smartcardData. The Include flags inherited from CardAgent decide which
 * optional files are read, and the reader is disconnected in a finally block however the read
 * ends.
 */
using GALBENO.SELRODEX.Smartcard.Drarenex;
using GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV2;
using GALBENO.SELRODEX.Smartcard.Extension;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;
using System;
using System.Reflection;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard
{
    /// <summary>
    /// Card agent for the version 2 card.
    /// </summary>
    public partial class CardVersion2 : CardAgent
    {
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reply buffer reused by the selection commands; each Transmit overwrites it, and only
        /// fetchCardInfo reads it, for a log line.
        /// </summary>
        private byte[] Response;

        /// <summary>
        /// Constructor
        /// </summary>
        public CardVersion2()
        {
            // Shared by every readBinaryData call, which clears and parses it once per chunk, so
            // it must exist before any fetch method runs.
            this.SmartCardResponseData = new SCResponseProcessor();
            // The base constructor has already assigned scReader, so this only takes effect if
            // that left it null.
            if (scReader == null)
            {
                this.scReader = SCReader.GetManager();
            }
        }

        /// <summary>
        /// Read the smartcard for the given card-reader 
        /// </summary>
        /// <param name="scReaderName"></param>
        /// <returns></returns>
        public override bool ReadCard(string scReaderName)
        {
            // A new SmartcardData on every call keeps values from a previously read card out of
            // this result.
            this.smartcardData = new SmartcardData();
            // connectToscReader also begins a transaction. When the reader is already connected,
            // that call is skipped and the existing connection is used as it is.
            if (!scReader.IsConnected && !this.connectToscReader(scReaderName))
            {
                log.Warn("Card not connected");
                return false;
            }
            // Whether the read ends by an early false, an exception from a fetch method or
            // normally, the finally block below runs and disconnects the reader.
            try
            {
                this.smartcardData.CardCountry = "TALVANOR";
                // A non-zero Transmit result aborts with false; at this point only the country has
                // been stored.
                if (scReader.Transmit("00A4040010A0000000183003010000000000000000".ToByteArray(), out Response) != 0) { return false; }
                // Sent after the first selection and before the next two, so the card receives it
                // with the first selection in effect. An empty or failed reply gives an empty
                // serial number rather than aborting.
                this.smartcardData.CardSerialNumber = getCardSerialNumber();
                if (scReader.Transmit("00A404000DD4990000010101000100000001".ToByteArray(), out Response) != 0) { return false; }
                // Both selections must succeed before fetchPersonalInfo and fetchCardInfo send
                // their own file selections.
                if (scReader.Transmit("00A4000C020101".ToByteArray(), out Response) != 0) { return false; }
                // Personal and card data are read on every call. getAddlPropertiesUsingReflection
                // keeps the first value stored under a property name, so when two maps share a
                // name, the file fetched earlier wins.
                this.fetchPersonalInfo();
                this.fetchCardInfo();
                // fetchBiometricInfo checks each flag again, so one file selection serves both
                // photo and signature.
                if (this.IsIncludePhoto || this.IsIncludeSigature) { this.fetchBiometricInfo(); }
                if (this.IsIncludeAddress) { this.fetchAddressInfo(); }
                if (this.IsIncludeEmploymentInfo) { this.fetchEmploymentInfo(); }
                if (this.IsIncludeTrafficInfo) { this.fetchTrafficInfo(); }
                // Unlike the three selections above, this one's Transmit result is not checked;
                // fetchImmigrationInfo then selects its own files.
                if (this.IsIncludeImmigrationInfo) { scReader.Transmit("00A4000C020301".ToByteArray(), out Response); this.fetchImmigrationInfo(); }
            }
            finally
            {
                // SCardDisposition.Leave disconnects without resetting or powering down the card.
                if (scReader.IsConnected)
                {
                    scReader.Disconnect(SCardDisposition.Leave);
                }
            }
            // Reached once all three selections succeeded and no fetch method threw; a fetch that
            // fails without throwing still yields true.
            return true;
        }

        #region All Private Fetch methods
        /// <summary>
        /// Fetch Address Information
        /// </summary>
        private void fetchAddressInfo()
        {

            // Selects the address file, reads its full EFSize, parses it and copies the map's
            // properties before building the combined address text.
            CPR5 cpr5 = new CPR5();
            log.DebugFormat("selecting Card EF -{0}", cpr5.SelectEFFileCommand);
            scReader.Transmit(cpr5.SelectEFFileCommand.ToByteArray(), out Response);
            byte[] AddressDataBuffer = readBinaryData(0, cpr5.EFSize);
            cpr5.parseBytes(AddressDataBuffer);
            // EFSize and SelectEFFileCommand have virtual getters in the base map, so the
            // reflection copy skips them.
            getAddlPropertiesUsingReflection(cpr5);
            // The lookup result is read as English at index 0 and Arabic at index 1. A null result
            // adds neither key, and constructAddress then leaves the governorate name out.
            string[] govNames = LookupManager.GetGovernorateName(cpr5.BlockNo);
            if (govNames != null)
            {
                smartcardData.MiscellaneousTextData.Add("GovernorateNameEnglish", govNames[0]);
                smartcardData.MiscellaneousTextData.Add("GovernorateNameArabic", govNames[1]);
            }
            string address = constructAddress(cpr5, govNames);
            // The same mixed text, which carries both English and Arabic road, block and
            // governorate names, goes into both address fields.
            smartcardData.AddressEnglish = address;
            smartcardData.AddressArabic = address;
        }

        /// <summary>
        /// Builds the address text from the address file and the governorate names.
        /// </summary>
        /// <param name="cpr5"></param>
        /// <param name="govName"></param>
        /// <returns></returns>
        private string constructAddress(CPR5 cpr5, string[] govName)
        {
            // Appends each part only when its field is non-empty. Every part except the flat
            // starts with a space, so an address without a flat begins with one. For example,
            // BuildingNo "12" and RoadNo "5" with all other fields empty give " Bldg #:12 Road
            // :5".
            string addr1, bldNo, bldAlpha, roadNo, roadName, blockNo, blockName, gov, govname;
            StringBuilder addrEn = new StringBuilder();

            addr1 = !string.IsNullOrEmpty(cpr5.FlatNo) ? "Flat/Villa " + cpr5.FlatNo : "";
            addrEn.Append(addr1);

            bldNo = string.IsNullOrEmpty(cpr5.BuildingNo) ? "" : " Bldg #:" + cpr5.BuildingNo;
            addrEn.Append(bldNo);

            bldAlpha = string.IsNullOrEmpty(cpr5.BuildingAlpha) ? "" : " Bldg Alpha:" + cpr5.BuildingAlpha;
            addrEn.Append(bldAlpha);

            roadNo = string.IsNullOrEmpty(cpr5.RoadNo) ? "" : " Road :" + cpr5.RoadNo;
            addrEn.Append(roadNo);

            // Whenever RoadName is set, the Arabic name follows a slash even if it is empty,
            // giving e.g. " Rd Name :X/"; block names are joined the same way.
            roadName = string.IsNullOrEmpty(cpr5.RoadName) ? "" : " Rd Name :" + cpr5.RoadName + "/" + cpr5.RoadNameArabic;
            addrEn.Append(roadName);

            blockNo = string.IsNullOrEmpty(cpr5.BlockNo) ? "" : " Block #:" + cpr5.BlockNo;
            addrEn.Append(blockNo);

            blockName = string.IsNullOrEmpty(cpr5.BlockName) ? "" : " Block :" + cpr5.BlockName + "/" + cpr5.BlockNameArabic;
            addrEn.Append(blockName);

            gov = string.IsNullOrEmpty(cpr5.GovernorateNo) ? "" : " Gov #:" + cpr5.GovernorateNo;
            addrEn.Append(gov);

            // The lookup gives two entries, the English and the Arabic name.
            if (govName != null && govName.Length > 1)
            {
                govname = string.IsNullOrEmpty(govName[0]) ? "" : " Gov Name:" + govName[0] + "/" + govName[1];
                addrEn.Append(govname);
            }
            return addrEn.ToString();
        }

        /// <summary>
        /// Fetch the photo and signature
        /// </summary>
        private void fetchBiometricInfo()
        {
            // Only called when a photo or signature is wanted, so the file selection is sent on
            // every call. The photo is the first 4000 bytes of the file and the signature the 2000
            // bytes after it.
            CPR3 cpr3 = new CPR3();
            if (this.IsIncludePhoto || this.IsIncludeSigature)
            {
                scReader.Transmit(cpr3.SelectEFFileCommand.ToByteArray(), out Response);
            }

            if (this.IsIncludePhoto)
            {
                byte[] BiometricPhotoBuffer = readBinaryData(0, 4000);
                cpr3.parseBytes(BiometricPhotoBuffer, 4000);
                smartcardData.Photo = cpr3.Photo;
            }
            if (this.IsIncludeSigature)
            {
                // The read starts at card offset 4000, and the same 4000 is passed to parseBytes.
                // The base map's three-argument parseBytes copies the input to that offset in its
                // buffer, so the signature lands after the photo.
                byte[] BiometricSignatureBuffer = readBinaryData(4000, 2000);
                cpr3.parseBytes(BiometricSignatureBuffer, 4000, 2000);
                smartcardData.Signature = cpr3.Signature;
            }
        }

        /// <summary>
        /// Fetch the Card related Information
        /// </summary>
        private void fetchCardInfo()
        {
            byte[] cardDataBuffer = new byte[36];
            CPR2 cpr2 = new CPR2();
            log.DebugFormat("selecting Card EF -{0}", cpr2.SelectEFFileCommand);
            // The reply is logged as the applet selection result but is not otherwise checked.
            scReader.Transmit(cpr2.SelectEFFileCommand.ToByteArray(), out Response);
            log.DebugFormat("selecting SELRODEX Applet-{0} successful", Response.FromByteArray());
            cardDataBuffer = readBinaryData(0, cpr2.EFSize);
            cpr2.parseBytes(cardDataBuffer);
            // Card dates are 8-character year-month-day text. Characters 6–7, 4–5 and 0–3 are
            // rearranged into day/month/year, and any other length leaves the field unset.
            if (cpr2.CardExpiryDate.Length == 8)
            {
                smartcardData.CardexpiryDate = string.Format("{0}/{1}/{2}",
                    cpr2.CardExpiryDate.Substring(6, 2),
                    cpr2.CardExpiryDate.Substring(4, 2),
                    cpr2.CardExpiryDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardexpiryDate);
            }
            log.DebugFormat("CExDae ={0}", cpr2.CardIssueDate);
            // Same conversion as the expiry date above.
            if (cpr2.CardIssueDate.Length == 8)
            {
                smartcardData.CardIssueDate = string.Format("{0}/{1}/{2}",
                    cpr2.CardIssueDate.Substring(6, 2),
                    cpr2.CardIssueDate.Substring(4, 2),
                    cpr2.CardIssueDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardIssueDate);
            }
        }

        /// <summary>
        /// Reads 3972 bytes of the employment file from offset 0. It then maps the first employer,
        /// the first occupation and the sponsor fields into smartcardData, trimming each text
        /// value.
        /// </summary>
        private void fetchEmploymentInfo()
        {
            CPR6 cpr6 = new CPR6();
            scReader.Transmit(cpr6.SelectEFFileCommand.ToByteArray(), out Response);
            byte[] EmploymentDataBuffer = readBinaryData(0, 3972);
            cpr6.parseBytes(EmploymentDataBuffer);
            string s = EmploymentDataBuffer.FromByteArray();
            //Employer related details
            this.smartcardData.EmploymentId = cpr6.EmployerNo1;
            this.smartcardData.EmploymentNameEnglish = cpr6.EmployerName1.Trim();
            this.smartcardData.EmploymentNameArabic = cpr6.EmployerName1Arabic.Trim();
            this.smartcardData.EmploymentFlag = cpr6.EmployerFlag1.Trim();

            //Occupation related details
            this.smartcardData.OccupationEnglish = cpr6.OccupationDescription1.Trim();
            this.smartcardData.OccupationArabic = cpr6.OccupationDescription1Arabic.Trim();

            //Sponsor related details
            byte[] SponsordataBytes = readBinaryData(3176, 796);
            // The sponsor values come from the map parsed above, not from SponsordataBytes.
            this.smartcardData.SponserId = cpr6.SponsorCPRNoorUnitNo.Trim();
            this.smartcardData.SponserNameEnglish = cpr6.SponsorName.Trim();
            this.smartcardData.SponserNameArabic = cpr6.SponsorNameArabic.Trim();
            getAddlPropertiesUsingReflection(cpr6);
            // LFPName is read as English at index 0 and Arabic at index 1; a null result adds
            // nothing.
            string[] lfpName = LookupManager.LFPName(cpr6.LaborForceParticipation);
            if (lfpName != null)
            {
                smartcardData.MiscellaneousTextData.Add("LfpNameEnglish", lfpName[0]);
                smartcardData.MiscellaneousTextData.Add("LfpNameArabic", lfpName[1]);
            }

        }

        /// <summary>
        /// Fetch immigration Info
        /// </summary>
        private void fetchTrafficInfo()
        {
        }

        /// <summary>
        /// Reads two files. From the first it takes a 3-byte nationality field, which is looked up
        /// for country names and codes. The second supplies the passport details, whose dates get
        /// the same day/month/year conversion as the card dates.
        /// </summary>
        private void fetchImmigrationInfo()
        {
            GDNPR1 imm1 = new GDNPR1();
            scReader.Transmit(imm1.SelectEFFileCommand.ToByteArray(), out Response);
            byte[] ImmigrationDataBuffer = new byte[3];
            // readData replaces the array with the raw reply, status bytes included, so copying
            // only the first 3 bytes keeps the data and drops the trailing status.
            readData(0, 3, ref ImmigrationDataBuffer);
            imm1.parseBytes(ImmigrationDataBuffer, 0, 3);
            smartcardData.NationalityCode = imm1.Nationality;
            // The lookup result is used as five text values at indexes 0–4 and CountryFlagMini
            // bytes at index 5; a null result adds none of these keys.
            object[] nationalityData = LookupManager.CountryNameAndIACOCode(smartcardData.NationalityCode);
            if (nationalityData != null)
            {
                smartcardData.MiscellaneousTextData.Add("EnglishCountryName", nationalityData[0].ToString());
                smartcardData.MiscellaneousTextData.Add("ArabicCountryName", nationalityData[1].ToString());
                smartcardData.MiscellaneousTextData.Add("IACOCode", nationalityData[2].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha2Code", nationalityData[3].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha3Code", nationalityData[4].ToString());
                smartcardData.MiscellaneousBinaryData.Add("CountryFlagMini", (byte[])nationalityData[5]);
            }
            getAddlPropertiesUsingReflection(imm1);
            GDNPR2 imm2 = new GDNPR2();
            scReader.Transmit(imm2.SelectEFFileCommand.ToByteArray(), out Response);
            byte[] ImmigrationDataBuffer2 = readBinaryData(0, imm2.EFSize);
            imm2.parseBytes(ImmigrationDataBuffer2);

            smartcardData.PassportNumber = imm2.PassportNo;
            if (imm2.IssueDate.Length == 8)
            {
                smartcardData.PassportIssueDate = string.Format("{0}/{1}/{2}", imm2.IssueDate.Substring(6, 2),
                    imm2.IssueDate.Substring(4, 2), imm2.IssueDate.Substring(0, 4));
                log.DebugFormat("P-Issue date # ={0}", smartcardData.PassportIssueDate);
            }
            if (imm2.ExpiryDate.Length == 8)
            {
                smartcardData.PassportExpiryDate = string.Format("{0}/{1}/{2}", imm2.ExpiryDate.Substring(6, 2),
                    imm2.ExpiryDate.Substring(4, 2), imm2.ExpiryDate.Substring(0, 4));
                log.DebugFormat("P-Exp date# ={0}", smartcardData.PassportExpiryDate);
            }
            smartcardData.PassportType = imm2.PassportType;
            getAddlPropertiesUsingReflection(imm2);
        }


        /// <summary>
        /// fetches the Personal information from the card
        /// </summary>
        private void fetchPersonalInfo()
        {
            // Unlike the other fetch methods, this one throws when the read fails. ReadCard then
            // ends with an exception, after its finally block disconnects, instead of returning
            // true with no identity data.
            CPR1 cpr1 = new CPR1();
            scReader.Transmit(cpr1.SelectEFFileCommand.ToByteArray(), out Response);
            byte[] PersonalInformationDataBuffer = readBinaryData(0, cpr1.EFSize);
            if (PersonalInformationDataBuffer == null)
            {
                throw new Exception("Error in reading the smartcard.Card-V2 may not be active");
            }
            cpr1.parseBytes(PersonalInformationDataBuffer);
            smartcardData.IdNumber = cpr1.CPRNO;

            // Joins the non-empty name parts with one space each. For example, parts "A", "", "B"
            // build "A B " and the TrimEnd after the loop leaves "A B".
            string[] namesEn = { cpr1.FirstNameEnglish, cpr1.MiddleName1English, cpr1.MiddleName2English, cpr1.MiddleName3English, cpr1.MiddleName4English, cpr1.LastNameEnglish };
            foreach (var item in namesEn)
            {
                log.DebugFormat("ENG Name=[{0}]", item);
                string temp = item.TrimEnd();
                log.DebugFormat("ENG Name trimed=[{0}]", temp);
                smartcardData.EnglishFullName += string.IsNullOrEmpty(temp) ? "" : temp + " ";
                log.DebugFormat("English Name=[{0}]", smartcardData.EnglishFullName);
            }

            smartcardData.EnglishFullName = smartcardData.EnglishFullName.TrimEnd();

            string[] namesAr = { cpr1.FirstNameArabic, cpr1.MiddleName1Arabic, cpr1.MiddleName2Arabic, cpr1.MiddleName3Arabic, cpr1.MiddleName4Arabic, cpr1.LastNameArabic };
            // The trailing space is removed after the loop, as for the English name.
            foreach (var item in namesAr)
            {
                log.DebugFormat("ARA Name=[{0}]", item);
                string temp = item.TrimEnd();
                log.DebugFormat("ARA Name trimed=[{0}]", temp);
                smartcardData.ArabicFullName += string.IsNullOrEmpty(temp) ? "" : temp + " ";
                log.DebugFormat("Arabic FullName=[{0}]", smartcardData.ArabicFullName);
            }

            smartcardData.ArabicFullName = smartcardData.ArabicFullName.TrimEnd();
            smartcardData.Gender = cpr1.Gender;

            //birth date
            string dob = cpr1.DateOfBirth;
            // Same 8-character year-month-day conversion as the card dates, giving day/month/year.
            if (dob.Length == 8)
            {
                smartcardData.BirthDate = string.Format("{0}/{1}/{2}", dob.Substring(6, 2), dob.Substring(4, 2),
                    dob.Substring(0, 4));
                log.DebugFormat("Birth Date={0}", smartcardData.BirthDate);
            }
            getAddlPropertiesUsingReflection(cpr1);
        }

        /// <summary>
        /// Method to read the card serial serial number
        /// </summary>
        /// <returns>card signup serial number</returns>
        private string getCardSerialNumber()
        {
            // Asks the card for 8 bytes and converts the reply minus its last two status bytes
            // with FromByteArray. A null reply or one of two bytes or fewer gives an empty string,
            // and the status bytes are not checked.
            string retstr = string.Empty;
            byte[] ReceivedMessageBuffer;
            CardCommand cmd = new CardCommand();
            cmd.CLA = 0x80;
            cmd.INS = 0xB8;
            cmd.P1 = 0x00;
            cmd.P2 = 0x00;
            cmd.Le = 0x08;
            scReader.Transmit(cmd.GenerateBytes(), out ReceivedMessageBuffer);
            if (ReceivedMessageBuffer != null && ReceivedMessageBuffer.Length > 2)
            {
                retstr = ReceivedMessageBuffer.FromByteArray(0, ReceivedMessageBuffer.Length - 2);
            }
            return retstr;
        }

        /// <summary>
        /// This will generate the read binary command
        /// </summary>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        private byte[] readBinaryData(int Offset, int Length)
        {
            // Reads Length bytes from Offset with one read-binary command per chunk of at most
            // MAX_LENGTH (255). threshold is the card offset of the next chunk, and threshold -
            // Offset is its position in OutData. For Length 597 the chunks are 255 at 0, 255 at
            // 255 and 87 at 510. Returns null as soon as a chunk fails to transmit or its status
            // is rejected, and Length 0 returns an empty array without any command.
            CardCommand cmd = new CardCommand();
            byte[] OutData;
            byte[] OffsetPos;
            int chunkSize = MAX_LENGTH;
            byte[] ReceivedBuffer;
            OutData = new byte[Length];
            int threshold = Offset;//offset is PLUS Length
            //calculate the chunksize
            if (Length > MAX_LENGTH) { chunkSize = MAX_LENGTH; }
            else
            {
                chunkSize = Length;
            }

            while (chunkSize > 0)
            {
                cmd.Clear();
                cmd.CLA = 0x00;
                cmd.INS = 0xB0;
                // P1 takes the high byte and P2 the low byte of the offset. On little-endian
                // hosts, where BitConverter puts the low byte first, offset 510 (0x01FE) goes out
                // as P1 0x01 and P2 0xFE. Offsets above 0xFFFF lose their upper bits.
                OffsetPos = getLowAndHighBytes(threshold);
                cmd.P1 = OffsetPos[(int)BitsID.HighBits];
                cmd.P2 = OffsetPos[(int)BitsID.LowBits];
                cmd.Le = chunkSize;
                SmartCardResponseData.ClearData();
                // Transmit writes the raw reply straight into the shared processor.
                // ParseResponseData then cuts off the two status bytes, so SCResponseData holds
                // only data when it is copied below.
                if (scReader.Transmit(cmd.GenerateBytes(), out SmartCardResponseData.SCResponseData) != (int)SCardError.Success)
                {
                    return null;
                }
                else
                {
                    //process the response data.
                    if (!SmartCardResponseData.ParseResponseData())
                    {
                        return null;
                    }
                }
                // A chunk reply shorter than chunkSize makes Array.Copy throw.
                Array.Copy(SmartCardResponseData.SCResponseData, 0, OutData, threshold - Offset, chunkSize);
                threshold = threshold + chunkSize;
                // The next chunk is the smaller of MAX_LENGTH and the bytes still missing. It
                // reaches 0 once all Length bytes are copied, which ends the loop.
                chunkSize = Length - (threshold - Offset) > MAX_LENGTH ? MAX_LENGTH : Length - (threshold - Offset);
            }
            return OutData;
        }

        /// <summary>
        /// Modified version to send read back Response from SC.      
        /// </summary>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="Response"></param>
        private void readData(int Offset, int Length, ref byte[] Response)
        {
            // Single read without chunking, so Length must fit one command. The array passed by
            // ref is replaced by Transmit's raw output, status bytes included, and neither the
            // transmit result nor the status is checked.
            CardCommand cmd = new CardCommand();
            cmd.CLA = 0x00;
            cmd.INS = 0xB0;
            byte[] OffsetPos = getLowAndHighBytes(Offset);
            cmd.P1 = OffsetPos[(int)BitsID.HighBits];
            cmd.P2 = OffsetPos[(int)BitsID.LowBits];
            cmd.Le = Length;
            scReader.Transmit(cmd.GenerateBytes(), out Response);
        }
        #endregion
    }
}
