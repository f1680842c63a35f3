/*
 * Reads a version-4 identity smartcard through a PC/SC reader and fills a fresh SmartcardData
 * object with personal, card, biometric, address, employment and immigration details. ReadCard
 * drives the whole process. It reconnects the reader, reads the serial number and sends a fixed
 * sequence of select commands. It then calls the fetch methods, most of which select an elementary
 * file, read its bytes with readBinaryData or readData, parse them with a matching record class
 * and copy fields into smartcardData. Optional sections run only when the inherited IsInclude
 * flags are set. Each read applies to the file selected just before it, so the fetch methods
 * depend on the order in which ReadCard calls them.
 */
using System;
using System.Linq;
using System.Text;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Drarenex;
using GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV4;
using log4net;

namespace GALBENO.SELRODEX.Smartcard
{
    public class CardVersion4 : CardAgent
    {
        /// <summary>
        /// The logger is keyed by the declaring type, so its messages carry this class's name.
        /// </summary>
        private static readonly log4net.ILog log = SharedLogger.LogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared buffer that receives the reply of every select command. Each Transmit overwrites
        /// it, so no method relies on its contents after the next command is sent.
        /// </summary>
        private byte[] Response;
        
        public CardVersion4():base()
        {
            // readBinaryData parses each reply through this processor, so it must exist before any
            // read.
            SmartCardResponseData = new SCResponseProcessor();
            // An existing reader manager is kept; one is fetched from SCReader only when the base
            // left scReader unset.
            if (scReader == null)
                scReader = SCReader.GetManager();
        }

        public override bool ReadCard(string scReaderName)
        {
            // Starts each read with a new data object, so values from an earlier card never carry
            // over.
            smartcardData = new SmartcardData();
            if (!scReader.IsConnected)
            {
                // try to re-connect
                if (!connectToscReader(scReaderName))
                {
                    log.WarnFormat("Card not connected");
                    // This return sits outside the try block, so no disconnect is attempted when
                    // the connection could not be made.
                    return false;
                }
            }
            try
            {
                smartcardData.CardCountry = "TALVANOR";


                log.DebugFormat("Started reading V4 Card");
                // The reconnect uses shared access, the T0 protocol and a reset disposition. If it
                // fails, the finally block still runs and disconnects when the reader reports a
                // connection.
                if (!scReader.Reconnect(SCardAccessMode.Shared, SCardProtocolIdentifiers.T0, SCardDisposition.Reset))
                {
                    log.WarnFormat("Card not connected");
                    return false;
                }
               
                // getCardSerialNumber returns an empty string when the reply is missing or has two
                // bytes or fewer. In that case the read is tried once more before ReadCard gives
                // up.
                smartcardData.CardSerialNumber = getCardSerialNumber();
                if (smartcardData.CardSerialNumber.Trim().Equals(string.Empty))
                {
                    log.Debug("Trying to reset card for read card serial no again...");
                    smartcardData.CardSerialNumber = getCardSerialNumber();
                }
                
                if (smartcardData.CardSerialNumber.Trim().Equals(string.Empty))
                {
                    log.Warn("Card Serial no is null");
                    return false;
                }
                
                // Four fixed commands must each return 0 from the reader, in this order, before
                // any data file is read. Any other status ends the read with false, and the
                // finally block still disconnects.
                if (scReader.Transmit(SCUtil.ToByteArray("00A404000DD4990000010101000100000001"), out Response) != 0)
                    return false;

                if (scReader.Transmit(SCUtil.ToByteArray("00a40004023f00"), out Response) != 0)
                    return false;

                // This command goes through TransmitV2, which takes the command length explicitly,
                // instead of Transmit.
                if(scReader.TransmitV2(SCUtil.ToByteArray("00A40200022F00"), (uint)SCUtil.ToByteArray("00A40200022F00").Length, out Response) != 0)
                    return false;
                
                if (scReader.Transmit(SCUtil.ToByteArray("00a40004020101"), out Response) != 0)
                    return false;
                  

                // Personal and card data are always read. fetchPersonalInfo throws when its read
                // fails, and that exception leaves ReadCard after the finally block has
                // disconnected.
                fetchPersonalInfo();
                fetchCardInfo();
                if (IsIncludePhoto || IsIncludeSigature)
                    fetchBiometricInfo();
                if (IsIncludeAddress)
                    fetchAddressInfo();
                if (IsIncludeEmploymentInfo)
                    fetchEmploymentInfo();
                if (IsIncludeTrafficInfo)
                    fetchTrafficInfo();
                if (IsIncludeImmigrationInfo)
                {
                    // The immigration files are reached only after this extra select, so it must
                    // come before fetchImmigrationInfo.
                    scReader.Transmit(SCUtil.ToByteArray("00A4000C020301"), out Response);
                    fetchImmigrationInfo();
                }
            }
            finally
            {
                // Disconnecting with Leave releases the reader for every outcome inside the try
                // block, including early false returns and exceptions.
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


        #region Card Contents to Smartcard data

        private void fetchAddressInfo()
        {
            // The address record is read in full, using the size the CPR5 record declares.
            CPR5 cpr5 = new CPR5();
            log.DebugFormat("selecting Card EF -{0}", cpr5.SelectEFFileCommand);
            scReader.Transmit(SCUtil.ToByteArray(cpr5.SelectEFFileCommand), out Response);

            // readBinaryData returns an array of exactly EFSize bytes starting at index 0, or null
            // if any chunk fails.
            byte[] subResponse = readBinaryData(0,cpr5.EFSize);

            // parse cpr5
            cpr5.parseBytes(subResponse);

            // using reflection
            getAddlPropertiesUsingReflection(cpr5);

            // fetch Government Name from Lookup
           string [] govName = LookupManager.GetGovernorateName(cpr5.BlockNo);

            // The governorate lookup is keyed by cpr5.BlockNo. Names are stored only when the
            // lookup returns an array.
            if (govName != null)
            {
                smartcardData.MiscellaneousTextData.Add("GovernorateNameEnglish", govName[0]);
                smartcardData.MiscellaneousTextData.Add("GovernorateNameArabic", govName[1]);
            }
            
            // Construct  Address Field
            string address = constructAddress(cpr5, govName);
            // The same composed string fills both the English and the Arabic address fields.
            smartcardData.AddressEnglish = address;
            smartcardData.AddressArabic = address;
        }
        /// <summary>
        /// Construct ADDRESS FIELD with drarenex specific format
        /// </summary>
        /// <param name="cpr5"></param>
        /// <param name="govName"> array of Gov Name arabic and eng passed from lookup with gov number</param>
        /// <returns></returns>
        private string constructAddress(CPR5 cpr5, string[] govName)
        {
            StringBuilder sb = new StringBuilder();
            // Each part is added only when its source field is non-empty, and every part after the
            // first starts with a space. For example, FlatNo "12" and RoadNo "5" with all other
            // fields empty give "Flat/Villa 12 Road :5". With only BuildingNo "3", the result is "
            // Bldg #:3", including the leading space, because the result is not trimmed.
            string v = (!string.IsNullOrEmpty(cpr5.FlatNo)) ? ("Flat/Villa " + cpr5.FlatNo) : "";
            sb.Append(v);
            v = (String.IsNullOrEmpty(cpr5.BuildingNo)) ? "" : " Bldg #:" + cpr5.BuildingNo;
            sb.Append(v);
            v = (String.IsNullOrEmpty(cpr5.BuildingAlpha)) ? "" : " Bldg Alpha:" + cpr5.BuildingAlpha;
            sb.Append(v);
            v = (String.IsNullOrEmpty(cpr5.RoadNo)) ? "" : " Road :" + cpr5.RoadNo;
            sb.Append(v);
            // Name parts pair the English and Arabic values with a slash between them.
            v = (String.IsNullOrEmpty(cpr5.RoadName)) ? "" : " Rd Name :" + cpr5.RoadName + "/" + cpr5.RoadNameArabic;
            sb.Append(v);
            v = (String.IsNullOrEmpty(cpr5.BlockNo)) ? "" : " Block #:" + cpr5.BlockNo;
            sb.Append(v);
            v = (String.IsNullOrEmpty(cpr5.BlockName)) ? "" : " Block :" + cpr5.BlockName + "/" + cpr5.BlockNameArabic;
            sb.Append(v);
            v = (String.IsNullOrEmpty(cpr5.GovernorateNo)) ? "" : " Gov #:" + cpr5.GovernorateNo;
            sb.Append(v);

            // The governorate name is appended when the lookup returns its two entries, as
            // fetchAddressInfo stores the names when the array is non-null.
            if (govName != null && govName.Length > 1)
            {
                v = (String.IsNullOrEmpty(govName[0])) ? "" : " Gov Name:" + govName[0] + "/" + govName[1];
                sb.Append(v);
            }
            return sb.ToString();
        }

        private void fetchBiometricInfo()
        {
            CPR3 cpr3 = new CPR3();
            byte[] subResponse=null;


            // The CPR3 file is selected once. The photo and signature are then read from different
            // offsets of that same file.
            if (IsIncludePhoto || IsIncludeSigature)
            {
                // Select EF for CPR 3
                scReader.Transmit(SCUtil.ToByteArray(cpr3.SelectEFFileCommand), out Response);
                log.DebugFormat("Response", Response);
            }
            if (IsIncludePhoto)
            { 
                // Read EF file to certain length for Photo 
                subResponse = readBinaryData(0, 4000);

                cpr3.parseBytes(subResponse, 4000);

                smartcardData.Photo = cpr3.Photo;
                
                log.DebugFormat("Photo Response=>{0}", SCUtil.FromByteArray(subResponse));
                log.DebugFormat("Photo=>{0}", smartcardData.PhotoB64Encoded);

              
            }

            
            if (IsIncludeSigature)
            {
                // Read EF file to certain length for Signature
                subResponse = readBinaryData(4000, 2000);
                
                cpr3.parseBytes(subResponse, 4000, 2000);
               
                smartcardData.Signature = cpr3.Signature;
            }
        }
        /// <summary>
        /// Works like fetchBiometricInfo but for the CPR8 file, reading only a photo from its first
        /// 20000 bytes. The signature flag alone still triggers the select, but no signature is
        /// read here.
        /// </summary>
        private void fetchNewBiometricInfo()
        {
            CPR8 cpr8 = new CPR8();
            byte[] subResponse;


            if (IsIncludePhoto || IsIncludeSigature)
            {
                // Select EF for CPR 8
                scReader.Transmit(SCUtil.ToByteArray(cpr8.SelectEFFileCommand), out Response);
            }
            if (IsIncludePhoto)
            {

                // Read EF file to certain length for Photo 
                subResponse = readBinaryData(0, 20000);

                cpr8.parseBytes(subResponse, 20000);

                smartcardData.Photo = cpr8.Photo;
            }

           
        }


        private void fetchCardInfo()
        {
            byte[] buffer = new byte[36];
            CPR2 cpr2 = new CPR2();
            log.DebugFormat("selecting Card EF -{0}", cpr2.SelectEFFileCommand);
            scReader.Transmit(SCUtil.ToByteArray(cpr2.SelectEFFileCommand), out Response);
            log.DebugFormat("selecting SELRODEX Applet-{0} successful", SCUtil.FromByteArray(Response));

            
            // The array allocated above is replaced by the array readBinaryData returns.
            buffer = readBinaryData(0, cpr2.EFSize);
            
            cpr2.parseBytes(buffer);
            
            // Dates are reformatted only when exactly eight characters long; otherwise the data
            // field is left unset. Characters 6–7, 4–5 and 0–3 are joined with slashes, so
            // "abcdefgh" becomes "gh/ef/abcd".
            if (cpr2.CardExpiryDate.Length == 8)
            {
                smartcardData.CardexpiryDate = string.Format("{0}/{1}/{2}", cpr2.CardExpiryDate.Substring(6, 2),
                                                       cpr2.CardExpiryDate.Substring(4, 2),
                                                       cpr2.CardExpiryDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardexpiryDate);
            }
            log.DebugFormat("CExDae ={0}", cpr2.CardIssueDate);
            if (cpr2.CardIssueDate.Length == 8)
            {
                smartcardData.CardIssueDate = string.Format("{0}/{1}/{2}", cpr2.CardIssueDate.Substring(6, 2),
                                                                cpr2.CardIssueDate.Substring(4, 2),
                                                                cpr2.CardIssueDate.Substring(0, 4));

                log.DebugFormat("CExDae# ={0}",smartcardData.CardIssueDate);
            }
        }
        private void fetchEmploymentInfo()
        {
            CPR6 cpr6 = new CPR6();
            scReader.Transmit(SCUtil.ToByteArray(cpr6.SelectEFFileCommand), out Response);
            
            // The employment record is read in full at its declared size, and only the first
            // employer's fields are copied.
            byte[] svSubResponse = readBinaryData(0, cpr6.EFSize);
            
            cpr6.parseBytes(svSubResponse);
            SCUtil.FromByteArray(svSubResponse);
            
            // The employer number is copied as read, while the text fields are trimmed of
            // surrounding whitespace.
            smartcardData.EmploymentId = cpr6.EmployerNo1;
            smartcardData.EmploymentNameEnglish = cpr6.EmployerName1.Trim();
            smartcardData.EmploymentNameArabic = cpr6.EmployerName1Arabic.Trim();
            smartcardData.EmploymentFlag = cpr6.EmployerFlag1.Trim();
            smartcardData.OccupationEnglish = cpr6.OccupationDescription1.Trim();
            smartcardData.OccupationArabic = cpr6.OccupationDescription1Arabic.Trim();
            smartcardData.SponserId = cpr6.SponsorCPRNoorUnitNo.Trim();
            smartcardData.SponserNameEnglish = cpr6.SponsorName.Trim();
            smartcardData.SponserNameArabic = cpr6.SponsorNameArabic.Trim();
         
            // The reflection helper copies further record properties, and the labor force
            // participation names are then added only when the lookup finds an entry.
            getAddlPropertiesUsingReflection(cpr6);
            // fetch labor force participation name from Lookup
            string[] lfpName = LookupManager.LFPName(cpr6.LaborForceParticipation);

            if (lfpName != null)
            {
                smartcardData.MiscellaneousTextData.Add("LfpNameEnglish", lfpName[0]);
                smartcardData.MiscellaneousTextData.Add("LfpNameArabic", lfpName[1]);
            }
        }
        private void fetchImmigrationInfo()
        {
            GDNPR1 gdnpr1 = new GDNPR1();
            scReader.Transmit(SCUtil.ToByteArray(gdnpr1.SelectEFFileCommand), out Response);

            // readData sends one read and assigns the reader's reply to this variable, replacing
            // the three-byte array allocated here.
            byte[] Country = new byte[3];
            readData(0, 3, ref Country);
            gdnpr1.parseBytes(Country, 0, 3);
            smartcardData.NationalityCode = gdnpr1.Nationality;
            // The lookup result is used positionally. Entries 0 to 4 are converted to strings, and
            // entry 5 is cast to a byte array for the flag image.
            object[] countryInfo = LookupManager.CountryNameAndIACOCode(smartcardData.NationalityCode);
            if (countryInfo != null)
            {
                smartcardData.MiscellaneousTextData.Add("EnglishCountryName", countryInfo[0].ToString());
                smartcardData.MiscellaneousTextData.Add("ArabicCountryName", countryInfo[1].ToString());
                smartcardData.MiscellaneousTextData.Add("IACOCode", countryInfo[2].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha2Code", countryInfo[3].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha3Code", countryInfo[4].ToString());
                smartcardData.MiscellaneousBinaryData.Add("CountryFlagMini",(byte [])countryInfo[5]);
                
            }
            getAddlPropertiesUsingReflection(gdnpr1);
            GDNPR2 gdnpr2 = new GDNPR2();
            scReader.Transmit(SCUtil.ToByteArray(gdnpr2.SelectEFFileCommand), out Response);

            // The passport file is selected and read in full. Its issue and expiry dates follow
            // the same eight-character reordering as the card dates.
            byte[] PassportInfo = readBinaryData(0, gdnpr2.EFSize);
            gdnpr2.parseBytes(PassportInfo );
            smartcardData.PassportNumber = gdnpr2.PassportNo;
            if (gdnpr2.IssueDate.Length == 8)
            {
                smartcardData.PassportIssueDate=string.Format("{0}/{1}/{2}", gdnpr2.IssueDate.Substring(6, 2), gdnpr2.IssueDate.Substring(4, 2), gdnpr2.IssueDate.Substring(0, 4));
                log.DebugFormat("P-Issue date # ={0}", smartcardData.PassportIssueDate);
            }
            if (gdnpr2.ExpiryDate.Length == 8)
            {
                smartcardData.PassportExpiryDate = string.Format("{0}/{1}/{2}", gdnpr2.ExpiryDate.Substring(6, 2), gdnpr2.ExpiryDate.Substring(4, 2), gdnpr2.ExpiryDate.Substring(0, 4));
                log.DebugFormat("P-Exp date# ={0}", smartcardData.PassportExpiryDate);
            }
            smartcardData.PassportType=gdnpr2.PassportType;
            
            getAddlPropertiesUsingReflection(gdnpr2);

        }


        private void fetchPersonalInfo()
        {
            CPR1 cpr1 = new CPR1();
            scReader.Transmit(SCUtil.ToByteArray(cpr1.SelectEFFileCommand), out Response);


            byte[] subResponse = readBinaryData(0, cpr1.EFSize);

            // A null result means a chunk failed to transmit or parse. This is the only fetch
            // method that aborts the whole read on that condition.
            if (subResponse == null)
            {

                throw new Exception("Error in reading the smartcard.Card-V4 may not be active");
            }
            
            // parse cpr1
            cpr1.parseBytes(subResponse);

            // Fetch date from
            smartcardData.IdNumber = cpr1.CPRNO;
            string [] englishNames={cpr1.FirstNameEnglish,
                                             cpr1.MiddleName1English ,
                                             cpr1.MiddleName2English ,
                                             cpr1.MiddleName3English ,
                                             cpr1.MiddleName4English ,
                                             cpr1.LastNameEnglish};

            // Each name part is trimmed at the end, and non-empty parts are followed by one space.
            // A final Trim removes the trailing space. For example, parts "AB  ", "" and "CD" give
            // "AB CD". C# concatenation treats a null starting value as empty.
            foreach (string name in englishNames)
            {
                log.DebugFormat("ENG Name=[{0}]",name);
                string trmStr= name.TrimEnd();
                log.DebugFormat("ENG Name trimed=[{0}]", trmStr);
                smartcardData.EnglishFullName+=  (string.IsNullOrEmpty(trmStr) ? "" : (trmStr + " "));
                log.DebugFormat("English Name=[{0}]", smartcardData.EnglishFullName);
            }
            smartcardData.EnglishFullName = smartcardData.EnglishFullName.Trim();

            string[] arabicNames = { cpr1.FirstNameArabic,
                                           cpr1.MiddleName1Arabic ,
                                           cpr1.MiddleName2Arabic ,
                                           cpr1.MiddleName3Arabic ,
                                           cpr1.MiddleName4Arabic ,
                                           cpr1.LastNameArabic};

            foreach (string name in arabicNames)
            {
                log.DebugFormat("ARA Name=[{0}]", name);
                string trmStr = name.TrimEnd();
                log.DebugFormat("ARA Name trimed=[{0}]", trmStr);
                smartcardData.ArabicFullName += (string.IsNullOrEmpty(trmStr) ? "" : (trmStr + " "));
                log.DebugFormat("Arabic FullName=[{0}]", smartcardData.ArabicFullName);
                
            }
            smartcardData.ArabicFullName = smartcardData.ArabicFullName.Trim();
            smartcardData.Gender = cpr1.Gender;
            var bDate = cpr1.DateOfBirth;
            // The birth date uses the same eight-character reordering as the card dates and stays
            // unset for any other length.
            if (bDate.Length == 8)
            {
                smartcardData.BirthDate = string.Format("{0}/{1}/{2}", bDate.Substring(6, 2), bDate.Substring(4, 2), bDate.Substring(0, 4));
                log.DebugFormat("Birth Date={0}", smartcardData.BirthDate);
            }
            // Properties not mapped above are copied from the record by the reflection helper.
            getAddlPropertiesUsingReflection(cpr1);
        }

        private void fetchTrafficInfo()
        {
        }
        #endregion

        private string getCardSerialNumber()
        {
            
            string str = string.Empty;
            byte[] subResponse;
            // The command requests 19 bytes. When more than two bytes come back, the serial text
            // is taken by SCUtil.FromByteArray from position 3 with length 8; otherwise an empty
            // string is returned.
            CardCommand cardCommand = new CardCommand {CLA = 0x80, INS = 0xCA, P1 = 0x01, P2 = 0x01, Le = 19};
            scReader.Transmit(cardCommand.GenerateBytes(), out subResponse);
            if (subResponse != null && subResponse.Length > 2)
                str = SCUtil.FromByteArray(subResponse, 3, 8);
            return str;
        }

        /// <summary>
        /// Reads Length bytes starting at Offset with repeated READ BINARY commands, each no larger
        /// than MAX_LENGTH. It returns an array of exactly Length bytes, or null as soon as one
        /// chunk fails to transmit or parse, so partial data is never returned. A Length of 0 skips
        /// the loop and returns an empty array.
        /// </summary>
        private byte[] readBinaryData(int Offset, int Length)
        {
            byte[] temp;
            CardCommand cardCommand = new CardCommand();
            byte[] LowAndHighBytes;
            int ReadBytes = MAX_LENGTH;
            
            temp = new byte[Length];

            int idx = Offset;

            if (Length > MAX_LENGTH)
                ReadBytes = MAX_LENGTH;
            else
                ReadBytes = Length;

            while (ReadBytes > 0)
            {
                cardCommand.Clear();
                cardCommand.CLA = 0x00;
                cardCommand.INS = 0xB0;
                // The current file offset is split by getLowAndHighBytes. P1 takes element 1 and
                // P2 takes element 0 of the result.
                LowAndHighBytes = getLowAndHighBytes(idx);
                cardCommand.P1 = LowAndHighBytes[1];
                cardCommand.P2 = LowAndHighBytes[0];
                cardCommand.Le = ReadBytes;
                // The processor is cleared before each chunk so that parsing never sees a previous
                // reply.
                SmartCardResponseData.ClearData();

                if (scReader.Transmit(cardCommand.GenerateBytes(), out SmartCardResponseData.SCResponseData) != 0)
                    return null;

                if (!SmartCardResponseData.ParseResponseData())
                    return null;

                // Copies land at idx - Offset, so the output always starts at index 0. With Offset
                // 4000 and Length 2000, the first chunk is copied to index 0, not to index 4000.
                Array.Copy(SmartCardResponseData.SCResponseData,0, temp, idx - Offset,ReadBytes);

                idx += ReadBytes;
               
                // The next chunk is the smaller of MAX_LENGTH and the bytes still missing. When
                // nothing remains it becomes 0, which ends the loop.
                ReadBytes = ((Length - (idx - Offset) > MAX_LENGTH) ? MAX_LENGTH : (Length - (idx - Offset)));
            }
            return temp;
        }

        /// <summary>
        /// Sends a single READ BINARY at Offset for Length bytes, with no chunking and no reply
        /// parsing. The caller receives the reader's reply directly through the ref parameter.
        /// </summary>
        private void readData(int Offset, int Length, ref byte[] Response)
        {
            byte[] LowAndHighBytes;
            CardCommand cardCommand = new CardCommand();
            cardCommand.CLA = 0x00;
            cardCommand.INS = 0xB0;
            LowAndHighBytes = getLowAndHighBytes(Offset);
            cardCommand.P1 = LowAndHighBytes[1];
            cardCommand.P2 = LowAndHighBytes[0];
            cardCommand.Le = Length;
            scReader.Transmit(cardCommand.GenerateBytes(), out Response);
        }

        public override bool performPreciseCaptureAndVerificationMOC(string readerName)
        {
            throw new NotImplementedException();
        }
    }
}
