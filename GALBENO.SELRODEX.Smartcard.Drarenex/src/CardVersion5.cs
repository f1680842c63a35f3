/*
 * Reads an identity smartcard of the V5 layout into a SmartcardData object, with data files chosen
 * by the inherited IsInclude flags. ReadCard connects, reconnects with a reset, reads the serial
 * number and sends four select commands in order. It then calls the private fetch methods, each of
 * which selects one file, reads it through readBinaryData (or readData) and parses it into a
 * DataModel.CardV5 record. Date fields are copied across reformatted, and lookup results go into
 * the miscellaneous dictionaries. The scReader connection, the Response buffer and smartcardData
 * are shared by every fetch method, so they assume ReadCard has already connected and selected.
 */
using GALBENO.SELRODEX.Smartcard.Drarenex;
using GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;
using System;
using System.Reflection;

namespace GALBENO.SELRODEX.Smartcard
{
    public class CardVersion5 : CardAgent
    {
        /// <summary>
        /// Shared output buffer for select commands whose replies are ignored; each Transmit
        /// overwrites it, so it only ever holds the latest reply.
        /// </summary>
        byte[] Response;

        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each instance gets its own SCResponseProcessor for readBinaryData. The reader manager
        /// from SCReader.GetManager is only fetched when the inherited scReader is still null.
        /// </summary>
        public CardVersion5() : base()
        {
            SmartCardResponseData = new SCResponseProcessor();
            if (scReader == null)
            {
                scReader = SCReader.GetManager();
            }
        }

        /// <summary>
        /// Returns false when connecting, reconnecting, reading the serial number or any of the
        /// four selects fails; otherwise returns true after the fetch steps. smartcardData is
        /// replaced at the start, so no values carry over from an earlier read.
        /// </summary>
        public override bool ReadCard(string scReaderName)
        {
            smartcardData = new Data.SmartcardData();

            // A connect failure returns before the try block, so the finally disconnect does not
            // run on this path.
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
                log.DebugFormat("Started reading V5 Card");

                // The reconnect uses the Reset disposition, so the card is reset before any
                // command in this read is sent.
                if (!scReader.Reconnect(SCardAccessMode.Shared, SCardProtocolIdentifiers.T0, SCardDisposition.Reset))
                {
                    log.WarnFormat("Card not connected");
                    return false;
                }

                smartcardData.CardSerialNumber = getCardSerialNumber();

                // An empty or blank serial number triggers exactly one retry of the same command;
                // a second empty result ends the read with false.
                if (String.IsNullOrEmpty(smartcardData.CardSerialNumber.Trim()))
                { log.Debug("Trying to reset card for read card serial no again..."); smartcardData.CardSerialNumber = getCardSerialNumber(); }
                if (String.IsNullOrEmpty(smartcardData.CardSerialNumber.Trim()))
                { log.Warn("Card Serial no is null"); return false; }


                /* SELECT SELRODEX APPLET */
                if (scReader.Transmit(SCUtil.ToByteArray("00A404000DD4990000010101000100000001"), out Response) != (int)SCardError.Success) return false;
                // These selects run in order, and any non-success status from Transmit ends the
                // read with false. The finally block still disconnects afterwards.
                if (scReader.Transmit(SCUtil.ToByteArray("00a40004023f00"), out Response) != (int)SCardError.Success) return false;
                if (scReader.TransmitV2(SCUtil.ToByteArray("00A40200022F00"), (uint)SCUtil.ToByteArray("00A40200022F00").Length, out Response) != (int)SCardError.Success) return false;
                if (scReader.Transmit(SCUtil.ToByteArray("00a40004020101"), out Response) != (int)SCardError.Success) return false;

                // fetchPersonalInfo throws when its read returns null, and the exception leaves
                // ReadCard after the finally disconnect.
                fetchPersonalInfo();
                fetchCardInfo();
                // fetchNewBiometricInfo runs before fetchBiometricInfo, which reads the smaller
                // photo only when PhotoB64Encoded is still empty.
                if (IsIncludePhoto) { fetchNewBiometricInfo(); }
                if (IsIncludePhoto || IsIncludeSigature) { fetchBiometricInfo(); }
                if (IsIncludeAddress) { fetchAddressInfo(); }
                if (IsIncludeEmploymentInfo) { fetchEmploymentInfo(); }
                if (IsIncludeTrafficInfo) { fetchTrafficInfo(); }
                // An extra select is sent before the immigration files are read, and its status is
                // not checked.
                if (IsIncludeImmigrationInfo) { scReader.Transmit(SCUtil.ToByteArray("00A4000C020301"), out Response); fetchImmigrationInfo(); }

            }
            finally
            {
                // Runs on every exit from the try block, including the early false returns and any
                // exception. The Leave disposition disconnects without resetting the card.
                if (scReader.IsConnected)
                    scReader.Disconnect(SCardDisposition.Leave);
            }

            return true;
        }

        public override bool GetBiometricInfo(string readerName, out int fingerId)
        {
            throw new NotImplementedException();
        }

        public override bool PerformMOC(string readerName, byte[] fingerprintImage)
        {
            throw new NotImplementedException();
        }

        #region "SMARTCARD Fetch Functions"

        /// <summary>
        /// Reads the address file, adds the governorate names under two dictionary keys and builds
        /// one address string. That string is assigned to both AddressEnglish and AddressArabic.
        /// </summary>
        private void fetchAddressInfo()
        {            
            DataModel.CardV5.CPR5 iCPRData5 = new DataModel.CardV5.CPR5();

            log.DebugFormat("selecting Card EF -{0}", iCPRData5.SelectEFFileCommand);

            scReader.Transmit(SCUtil.ToByteArray(iCPRData5.SelectEFFileCommand), out Response);

            byte[] BinaryData = readBinaryData(0, iCPRData5.EFSize);

            iCPRData5.parseBytes(BinaryData);


            getAddlPropertiesUsingReflection(iCPRData5);

            // The lookup is keyed on BlockNo. The returned array holds the English name at index 0
            // and the Arabic name at index 1, and a null result skips both entries.
            string[] gov = LookupManager.GetGovernorateName(iCPRData5.BlockNo);

            if (gov != null)
            {
                smartcardData.MiscellaneousTextData.Add("GovernorateNameEnglish", gov[0]);
                smartcardData.MiscellaneousTextData.Add("GovernorateNameArabic", gov[1]);
                
            }

            String tempMemberStr = constructAddress(iCPRData5, gov);

            smartcardData.AddressEnglish = tempMemberStr;
            smartcardData.AddressArabic = tempMemberStr;

        }

        /// <summary>
        /// Fields are joined with their own labels, and every label after the flat starts with a
        /// space. Example: FlatNo "12", BuildingNo "5" and all others empty give "Flat/Villa 12
        /// Bldg #:5". With FlatNo empty as well, the result is " Bldg #:5", with a leading space.
        /// </summary>
        private String constructAddress(DataModel.CardV5.CPR5 cpr5, String[] govName)
        {
            var iReturnAddress = new System.Text.StringBuilder(80);

            String w_temp;
            // An empty FlatNo is treated as no flat, and that part of the address is left out. Each
            // remaining part is appended only when it is non-empty.
            w_temp = string.IsNullOrEmpty(cpr5.FlatNo) ? "" : "Flat/Villa " + cpr5.FlatNo;
            iReturnAddress.Append(w_temp);

            w_temp = String.IsNullOrEmpty(cpr5.BuildingNo) ? "" : " Bldg #:" + cpr5.BuildingNo;
            iReturnAddress.Append(w_temp);

            w_temp = String.IsNullOrEmpty(cpr5.BuildingAlpha) ? "" : " Bldg Alpha:" + cpr5.BuildingAlpha;
            iReturnAddress.Append(w_temp);

            w_temp = String.IsNullOrEmpty(cpr5.RoadNo) ? "" : " Road :" + cpr5.RoadNo;
            iReturnAddress.Append(w_temp);

            // Road and block names are written as English, a slash, then Arabic, but only the
            // English field decides whether the part appears.
            w_temp = String.IsNullOrEmpty(cpr5.RoadName) ? "" : " Rd Name :" + cpr5.RoadName + "/" + cpr5.RoadNameArabic;
            iReturnAddress.Append(w_temp);

            w_temp = String.IsNullOrEmpty(cpr5.BlockNo) ? "" : " Block #:" + cpr5.BlockNo;
            iReturnAddress.Append(w_temp);

            w_temp = String.IsNullOrEmpty(cpr5.BlockName) ? "" : " Block :" + cpr5.BlockName + "/" + cpr5.BlockNameArabic;
            iReturnAddress.Append(w_temp);

            w_temp = String.IsNullOrEmpty(cpr5.GovernorateNo) ? "" : " Gov #:" + cpr5.GovernorateNo;
            iReturnAddress.Append(w_temp);

            // The governorate name is appended when the lookup array has its two entries. Index 0
            // is the English name and index 1 the Arabic name.
            if (govName != null && govName.Length > 1)
            {

                w_temp = String.IsNullOrEmpty(govName[0]) ? "" : " Gov Name:" + govName[0] + "/" + govName[1];
                iReturnAddress.Append(w_temp);

            }

            return iReturnAddress.ToString();
        }

        /// <summary>
        /// Photo and signature share one file. The photo fills bytes 0 to 3999 and the signature
        /// bytes 4000 to 5999, which is why the signature read starts at offset 4000 and parseBytes
        /// is given that base.
        /// </summary>
        private void fetchBiometricInfo()
        {

            DataModel.CardV5.CPR3 iCRP3 = new DataModel.CardV5.CPR3();

            if (IsIncludePhoto || IsIncludeSigature)
            {
                scReader.Transmit(SCUtil.ToByteArray(iCRP3.SelectEFFileCommand), out Response);
            }

            // The 4000-byte photo is read only when PhotoB64Encoded is empty and photos are
            // requested.
            if (smartcardData.PhotoB64Encoded.Equals("") && IsIncludePhoto)
            {
                byte[] BinaryData = readBinaryData(0, 4000);
                iCRP3.parseBytes(BinaryData, 4000);
                smartcardData.Photo = iCRP3.Photo;
            }

            if (IsIncludeSigature)
            {
                byte[] BinaryData = readBinaryData(4000, 2000);
                iCRP3.parseBytes(BinaryData, 4000, 2000);
                smartcardData.Signature = iCRP3.Signature;
            }

        }


        /// <summary>
        /// Reads a 20000-byte photo from its own file and copies it to Photo, unless the first byte
        /// read equals 32.
        /// </summary>
        private void fetchNewBiometricInfo()
        {
            DataModel.CardV5.CPR8 iCPR8 = new DataModel.CardV5.CPR8();

            if (IsIncludePhoto || IsIncludeSigature)
            {
                scReader.Transmit(SCUtil.ToByteArray(iCPR8.SelectEFFileCommand), out Response);
            }

            if (IsIncludePhoto)
            {
                byte[] BinaryData = readBinaryData(0, 20000);
                iCPR8.parseBytes(BinaryData, 20000);

                // The byte is compared through its decimal string. A first byte of 32 returns
                // before Photo is set, even though parseBytes has already run.
                if (BinaryData.GetValue(0).ToString() == "32")
                {
                    log.Debug("20k Photo not available, loading 4k photo instead");
                    return;
                }

                smartcardData.Photo = iCPR8.Photo;
            }
        }

        /// <summary>
        /// Reads the card-data file and copies the expiry and issue dates across. Each date must be
        /// an 8-character yyyyMMdd string and becomes dd/MM/yyyy, for example "20250131" becomes
        /// "31/01/2025". Any other length leaves the target field unset.
        /// </summary>
        private void fetchCardInfo()
        {
            Byte[] BinaryData = new Byte[36];
            DataModel.CardV5.CPR2 iCPRData2 = new DataModel.CardV5.CPR2();


            log.DebugFormat("selecting Card EF -{0}", iCPRData2.SelectEFFileCommand);

            scReader.Transmit(SCUtil.ToByteArray(iCPRData2.SelectEFFileCommand), out Response);
            log.DebugFormat("selecting SELRODEX Applet-{0} successful", SCUtil.FromByteArray(Response));

            BinaryData = readBinaryData(0, iCPRData2.EFSize);
            iCPRData2.parseBytes(BinaryData);


            if (iCPRData2.CardExpiryDate.Length == 8)
            {
                smartcardData.CardexpiryDate = String.Format("{0}/{1}/{2}", iCPRData2.CardExpiryDate.Substring(6, 2), iCPRData2.CardExpiryDate.Substring(4, 2), iCPRData2.CardExpiryDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardexpiryDate);
            }

            log.DebugFormat("CExDae ={0}", iCPRData2.CardIssueDate);
            if (iCPRData2.CardIssueDate.Length == 8)
            {
                smartcardData.CardIssueDate = String.Format("{0}/{1}/{2}", iCPRData2.CardIssueDate.Substring(6, 2), iCPRData2.CardIssueDate.Substring(4, 2), iCPRData2.CardIssueDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardIssueDate);
            }

        }

        /// <summary>
        /// Only the first employer's fields are copied, and every string except EmployerNo1 is
        /// trimmed.
        /// </summary>
        private void fetchEmploymentInfo()
        {
            DataModel.CardV5.CPR6 iCPR6 = new DataModel.CardV5.CPR6();

            scReader.Transmit(SCUtil.ToByteArray(iCPR6.SelectEFFileCommand), out Response);

            byte[] BinaryData = readBinaryData(0, iCPR6.EFSize);

            iCPR6.parseBytes(BinaryData);
            SCUtil.FromByteArray(BinaryData);

            smartcardData.EmploymentId = iCPR6.EmployerNo1;
            smartcardData.EmploymentNameEnglish = iCPR6.EmployerName1.Trim();
            smartcardData.EmploymentNameArabic = iCPR6.EmployerName1Arabic.Trim();
            smartcardData.EmploymentFlag = iCPR6.EmployerFlag1.Trim();
            smartcardData.OccupationEnglish = iCPR6.OccupationDescription1.Trim();
            smartcardData.OccupationArabic = iCPR6.OccupationDescription1Arabic.Trim();
            smartcardData.SponserId = iCPR6.SponsorCPRNoorUnitNo.Trim();
            smartcardData.SponserNameEnglish = iCPR6.SponsorName.Trim();
            smartcardData.SponserNameArabic = iCPR6.SponsorNameArabic.Trim();


            getAddlPropertiesUsingReflection(iCPR6);

            #region "Labour Force Participation"
            // A non-null lookup result adds the English name from index 0 and the Arabic name from
            // index 1.
            string[] LfpData = LookupManager.LFPName(iCPR6.LaborForceParticipation);
            if (LfpData != null)
            {
                smartcardData.MiscellaneousTextData.Add("LfpNameEnglish", LfpData[0]);
                smartcardData.MiscellaneousTextData.Add("LfpNameArabic", LfpData[1]);

            }
            #endregion

        }

        /// <summary>
        /// Reads three immigration files in order: nationality, then passport, then resident
        /// permit. Each is selected just before it is read, because the next select replaces the
        /// current file.
        /// </summary>
        private void fetchImmigrationInfo()
        {
            DataModel.CardV5.GDNPR1 iGDNPart1 = new DataModel.CardV5.GDNPR1();

            scReader.Transmit(SCUtil.ToByteArray(iGDNPart1.SelectEFFileCommand), out Response);
            byte[] BinaryData = new byte[3];

            // readData sends a single command and returns the reader's raw reply without chunking
            // or ParseResponseData. Three bytes are requested from offset 0.
            readData(0, 3, ref BinaryData);

            iGDNPart1.parseBytes(BinaryData, 0, 3);
            smartcardData.NationalityCode = iGDNPart1.Nationality;
            
            // The lookup result is indexed by position: 0 to 4 are strings for the five text keys,
            // and 5 is cast to a byte array for the flag image.
            object[] countryData = LookupManager.CountryNameAndIACOCode(smartcardData.NationalityCode);

            if (countryData != null)
            {
                smartcardData.MiscellaneousTextData.Add("EnglishCountryName", countryData[0].ToString());
                smartcardData.MiscellaneousTextData.Add("ArabicCountryName", countryData[1].ToString());
                smartcardData.MiscellaneousTextData.Add("IACOCode", countryData[2].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha2Code", countryData[3].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha3Code", countryData[4].ToString());
                smartcardData.MiscellaneousBinaryData.Add("CountryFlagMini", (byte[])countryData[5]);
            }


            getAddlPropertiesUsingReflection(iGDNPart1);



            DataModel.CardV5.GDNPR2 iGDNPart2 = new DataModel.CardV5.GDNPR2();

            scReader.Transmit(SCUtil.ToByteArray(iGDNPart2.SelectEFFileCommand), out Response);

            BinaryData = readBinaryData(0, iGDNPart2.EFSize);

            iGDNPart2.parseBytes(BinaryData);
            smartcardData.PassportNumber = iGDNPart2.PassportNo;


            if (iGDNPart2.IssueDate.Length == 8)
            {
                smartcardData.PassportIssueDate = String.Format("{0}/{1}/{2}", iGDNPart2.IssueDate.Substring(6, 2), iGDNPart2.IssueDate.Substring(4, 2), iGDNPart2.IssueDate.Substring(0, 4));
                log.DebugFormat("P-Issue date # ={0}", smartcardData.PassportIssueDate);
            }

            if (iGDNPart2.ExpiryDate.Length == 8)
            {
                smartcardData.PassportExpiryDate = String.Format("{0}/{1}/{2}", iGDNPart2.ExpiryDate.Substring(6, 2), iGDNPart2.ExpiryDate.Substring(4, 2), iGDNPart2.ExpiryDate.Substring(0, 4));
                log.DebugFormat("P-Exp date# ={0}", smartcardData.PassportExpiryDate);
            }

            smartcardData.PassportType = iGDNPart2.PassportType;

            getAddlPropertiesUsingReflection(iGDNPart2);


            // The updated permit layout is tried first. A NullReferenceException anywhere in this
            // block falls back to the older layout, which re-selects and re-reads the file.
            try
            {
                DataModel.CardV5.GDNPR3Updated iGDNPart3 = new DataModel.CardV5.GDNPR3Updated();
                scReader.Transmit(SCUtil.ToByteArray(iGDNPart3.SelectEFFileCommand), out Response);
                BinaryData = readBinaryData(0, iGDNPart3.EFSize);
                iGDNPart3.parseBytes(BinaryData);

                smartcardData.ResidentPermitNo = iGDNPart3.ResidentPermitNo;

                if (iGDNPart3.ResidentPermitIssuanceDate.Length == 8)
                {
                    smartcardData.ResidentPermitIssuanceDate = String.Format("{0}/{1}/{2}", iGDNPart3.ResidentPermitIssuanceDate.Substring(6, 2), iGDNPart3.ResidentPermitIssuanceDate.Substring(4, 2), iGDNPart3.ResidentPermitIssuanceDate.Substring(0, 4));
                }
                if (iGDNPart3.ResidentPermitExpiryDate.Length == 8)
                {
                    smartcardData.ResidentPermitExpiryDate = String.Format("{0}/{1}/{2}", iGDNPart3.ResidentPermitExpiryDate.Substring(6, 2), iGDNPart3.ResidentPermitExpiryDate.Substring(4, 2), iGDNPart3.ResidentPermitExpiryDate.Substring(0, 4));
                }
                getAddlPropertiesUsingReflection(iGDNPart3);

            }
            catch (NullReferenceException iEx)
            {
                log.Error("Exception", iEx);
                // The older layout only supplies an expiry date, so ResidentPermitIssuanceDate
                // stays unset on this path.
                DataModel.CardV5.GDNPR3 iGDNPart3 = new DataModel.CardV5.GDNPR3();
                scReader.Transmit(SCUtil.ToByteArray(iGDNPart3.SelectEFFileCommand), out Response);
                BinaryData = readBinaryData(0, iGDNPart3.EFSize);
                iGDNPart3.parseBytes(BinaryData);

                smartcardData.ResidentPermitNo = iGDNPart3.ResidentPermitNo;

                if (iGDNPart3.ResidentPermitExpiryDate.Length == 8)
                {
                    smartcardData.ResidentPermitExpiryDate = String.Format("{0}/{1}/{2}", iGDNPart3.ResidentPermitExpiryDate.Substring(6, 2), iGDNPart3.ResidentPermitExpiryDate.Substring(4, 2), iGDNPart3.ResidentPermitExpiryDate.Substring(0, 4));
                }
                getAddlPropertiesUsingReflection(iGDNPart3);
            }

        }

        /// <summary>
        /// Reads the personal-data file and builds the full names, gender and birth date. It is the
        /// only fetch method that checks for a null read, and it throws when the read returns null.
        /// </summary>
        private void fetchPersonalInfo()
        {

            DataModel.CardV5.CPR1 iCprPart1 = new DataModel.CardV5.CPR1();

            scReader.Transmit(SCUtil.ToByteArray(iCprPart1.SelectEFFileCommand), out Response);

            byte[] BinaryData = readBinaryData(0, iCprPart1.EFSize);
            if (BinaryData == null)
            { throw new Exception("Error in reading the smartcard.Card-V5 may not be active"); }

            iCprPart1.parseBytes(BinaryData);
            smartcardData.IdNumber = iCprPart1.CPRNO;

            // Each name part is right-trimmed and, when non-empty, appended with a trailing space.
            // Empty parts are skipped, so "FIRST", "" and "LAST" give "FIRST LAST " before the
            // final Trim.
            foreach (var tempString in new[] { iCprPart1.FirstNameEnglish, iCprPart1.MiddleName1English, iCprPart1.MiddleName2English, iCprPart1.MiddleName3English, iCprPart1.MiddleName4English, iCprPart1.LastNameEnglish })
            {
                log.DebugFormat("ENG Name=[{0}]", tempString);
                var tempTrimString = tempString.TrimEnd();
                log.DebugFormat("ENG Name trimed=[{0}]", tempTrimString);
                smartcardData.EnglishFullName += String.IsNullOrEmpty(tempTrimString) ? "" : tempTrimString + " ";
                log.DebugFormat("English Name=[{0}]", smartcardData.EnglishFullName);
            }

            smartcardData.EnglishFullName = smartcardData.EnglishFullName.Trim();

            foreach (var tempString in new[] { iCprPart1.FirstNameArabic, iCprPart1.MiddleName1Arabic, iCprPart1.MiddleName2Arabic, iCprPart1.MiddleName3Arabic, iCprPart1.MiddleName4Arabic, iCprPart1.LastNameArabic })
            {
                log.DebugFormat("ARA Name=[{0}]", tempString);
                var tempTrimString = tempString.TrimEnd();
                log.DebugFormat("ARA Name trimed=[{0}]", tempTrimString);
                smartcardData.ArabicFullName += String.IsNullOrEmpty(tempTrimString) ? "" : tempTrimString + " ";
                log.DebugFormat("Arabic FullName=[{0}]", smartcardData.ArabicFullName);
            }

            if (smartcardData.ArabicFullName != null)
                smartcardData.ArabicFullName = smartcardData.ArabicFullName.Trim();


            smartcardData.Gender = iCprPart1.Gender;


            // The birth date uses the same yyyyMMdd to dd/MM/yyyy conversion as the other dates,
            // and any length other than 8 leaves BirthDate unset.
            string LDate = iCprPart1.DateOfBirth;

            if (LDate.Length == 8)
            {
                smartcardData.BirthDate = String.Format("{0}/{1}/{2}", LDate.Substring(6, 2), LDate.Substring(4, 2), LDate.Substring(0, 4));
                log.DebugFormat("Birth Date={0}", smartcardData.BirthDate);
            }

            getAddlPropertiesUsingReflection(iCprPart1);

        }

        private void fetchTrafficInfo()
        {
        }

        /// <summary>
        /// Returns string.Empty when the reply is null or no longer than 2 bytes. Otherwise it
        /// returns SCUtil.FromByteArray of the reply with 3 and 8 as arguments.
        /// </summary>
        private String getCardSerialNumber()
        {
            string vCardSerialNumber = string.Empty;

            byte[] r;
            CardCommand c = new CardCommand();
            c.CLA = 0x80; c.INS = 0xCA; c.P1 = 0x01; c.P2 = 0x01; c.Le = 0x13;

            scReader.Transmit(c.GenerateBytes(), out r);

            if (r != null && r.Length > 2)
            {
                vCardSerialNumber = SCUtil.FromByteArray(r, 3, 8);
            }

            return vCardSerialNumber;
        }

        #endregion

        #region "General Function to read smartcards"

        /// <summary>
        /// Reads Length bytes starting at Offset in chunks of at most MAX_LENGTH, one command per
        /// chunk, filling a new array in order. It returns null when a Transmit fails or
        /// ParseResponseData rejects a reply, and an empty array when Length is 0.
        /// </summary>
        private byte[] readBinaryData(int Offset, int Length)
        {

            byte[] BinaryData;
            CardCommand iCmd = new CardCommand();
            byte[] offsetBytes;
            int Le = MAX_LENGTH;
            BinaryData = new byte[Length];

            int _offsetTracking = Offset;

            if (Length > MAX_LENGTH)
                Le = MAX_LENGTH;
            else
                Le = Length;

            while (Le > 0)
            {
                iCmd.Clear();
                iCmd.CLA = 0;
                iCmd.INS = 0xB0;
                offsetBytes = getLowAndHighBytes(_offsetTracking);
                // Element 1 of the getLowAndHighBytes result goes into P1 and element 0 into P2,
                // so each chunk's offset is carried in those two bytes.
                iCmd.P1 = offsetBytes[1];
                iCmd.P2 = offsetBytes[0];
                iCmd.Le = Le;
                SmartCardResponseData.ClearData();
                if (scReader.Transmit(iCmd.GenerateBytes(), out SmartCardResponseData.SCResponseData) != (int)SCardError.Success)
                { return null; }
                if (!SmartCardResponseData.ParseResponseData())
                    return null;
                // Each chunk is copied to its position relative to the start offset.
                // _offsetTracking is an absolute card offset, so Offset is subtracted before it is
                // used as an index into BinaryData.
                Array.Copy(SmartCardResponseData.SCResponseData, 0, BinaryData, (_offsetTracking - Offset), Le);
                _offsetTracking += Le;
                // The next chunk is whatever remains, capped at MAX_LENGTH. With MAX_LENGTH 250
                // and Length 600, the chunks are 250, 250 and 100; then the remainder is 0 and the
                // loop ends.
                Le = (Length - (_offsetTracking - Offset)) > MAX_LENGTH ? MAX_LENGTH : (Length - (_offsetTracking - Offset));
            }
            return BinaryData;

        }

        /// <summary>
        /// The ref parameter Response shadows the field, so the reply is written into the caller's
        /// array variable and replaces it, not just its contents.
        /// </summary>
        private void readData(int Offset, int Length, ref byte[] Response)
        {
            CardCommand iCmd = new CardCommand();
            iCmd.CLA = 0;
            iCmd.INS = 0xB0;
            byte[] offsetBytes = getLowAndHighBytes(Offset);
            iCmd.P1 = offsetBytes[1];
            iCmd.P2 = offsetBytes[0];
            iCmd.Le = Length;
            scReader.Transmit(iCmd.GenerateBytes(), out Response);
        }

        #endregion

        #region "Not Used"
        public override bool performPreciseCaptureAndVerificationMOC(string readerName)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
