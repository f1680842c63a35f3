/*
 * Reads a version 2.1 identity smartcard through a shared reader and fills a new SmartcardData
 * with personal, card, address, photo, signature, employment, immigration and biometric-support
 * values. ReadCard connects if needed, sends fixed select commands, reads the serial number, then
 * calls the fetch methods in order; the optional ones run only when their IsInclude flags are set.
 * Each fetch method sends its record's SelectEFFileCommand, reads the file through readBinaryData
 * or readData, lets a CPR or GDNPR record object parse the bytes, and copies fields into
 * smartcardData. All methods share scReader, smartcardData and the Response field, so they must
 * run inside one connected ReadCard session.
 */
using GALBENO.SELRODEX.Smartcard.Drarenex;
using GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.DataModel;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using System;
using System.Reflection;
using System.Text;

namespace GALBENO.SELRODEX.Smartcard
{
    public partial class CardVersion2Point1 : CardAgent
    {
        /// <summary>
        /// Logger named after the declaring type, found through reflection on the running method.
        /// </summary>
        private static readonly log4net.ILog log = LogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()
            .DeclaringType);

        /// <summary>
        /// Receives the reply of every select command sent here; each Transmit overwrites it, and
        /// most callers never inspect it.
        /// </summary>
        private byte[] Response;

        /// <summary>
        /// Creates the response processor used by readBinaryData; a reader manager is fetched only
        /// when scReader has none yet.
        /// </summary>
        public CardVersion2Point1()
        {
            SmartCardResponseData = new SCResponseProcessor();
            if (scReader == null)
            {
                scReader = SCReader.GetManager();
            }
        }

        /// <summary>
        /// Returns false on a failed connection, a nonzero Transmit status from a required select,
        /// or an empty serial number. An exception from a fetch method, such as the one
        /// fetchPersonalInfo throws on a failed read, is not caught here and propagates to the
        /// caller.
        /// </summary>
        public override bool ReadCard(string scReaderName)
        {
            smartcardData = new SmartcardData();
            // Short-circuit evaluation means connectToscReader is called only when the reader is
            // not already connected.
            if (!scReader.IsConnected && connectToscReader(scReaderName) == false)
            {
                log.WarnFormat("Card not connected");
                return false;
            }

            try
            {
                smartcardData.CardCountry = "TALVANOR";

                // select MF
                if (scReader.Transmit(SCUtil.ToByteArray("00A4040010A0000000183003010000000000000000"), out Response) !=
                    0)
                    return false;

                // If no serial number comes back, the read stops; the early return still passes
                // through the finally block and disconnects.
                smartcardData.CardSerialNumber = getCardSerialNumber();
                if (smartcardData.CardSerialNumber.Trim().Equals(string.Empty)) return false;

                // SELRODEX Applet
                if (
                    scReader.Transmit(SCUtil.ToByteArray("00A404000DD4990000010101000100000001"), out Response) != 0)
                    return false;
                // This is the last required select; an error from any later select inside a fetch
                // method is ignored.
                if (scReader.Transmit(SCUtil.ToByteArray("00A4000C020101"), out Response) != 0)
                    return false;
                // Personal and card data are always read; every later block depends on a flag.
                fetchPersonalInfo();
                fetchCardInfo();
                // fetchBiometricInfo checks both flags again and reads only the parts requested.
                if (IsIncludePhoto || IsIncludeSigature)
                {
                    fetchBiometricInfo();
                }

                if (IsIncludeAddress)
                {
                    fetchAddressInfo();
                }

                if (IsIncludeEmploymentInfo)
                {
                    fetchEmploymentInfo();
                }

                if (IsIncludeTrafficInfo)
                {
                    fetchTrafficInfo();
                }

                if (IsIncludeImmigrationInfo)
                {
                    // The status of this select is not checked, unlike the ones above;
                    // fetchImmigrationInfo then selects its own files.
                    scReader.Transmit(SCUtil.ToByteArray("00A4000C020301"), out Response);
                    fetchImmigrationInfo();
                }

                if (IsIncludeBiometricSupportInfo)
                {
                    int FId;
                    var result = GetBiometricInfo(scReaderName, out FId);
                    smartcardData.IsMatchOnCardAvailiable = result;
                    smartcardData.FingerprintCode = FId;
                }
            }
            finally
            {
                // The Leave disposition disconnects without resetting or ejecting the card.
                if (scReader.IsConnected)
                {
                    scReader.Disconnect(SCardDisposition.Leave);
                }
            }

            // True means only that the required selects and the serial read succeeded; the fetch
            // methods do not check their own select replies.
            return true;
        }

        /// <summary>
        /// Reads the whole address file, parses it, and stores the built address in both the
        /// English and the Arabic address fields.
        /// </summary>
        private void fetchAddressInfo()
        {
            CPR5 cpr5 = new CPR5();
            log.DebugFormat("selecting Card EF -{0}", cpr5.SelectEFFileCommand);
            scReader.Transmit(SCUtil.ToByteArray(cpr5.SelectEFFileCommand), out Response);

            byte[] addressData = readBinaryData(0, cpr5.EFSize);
            cpr5.parseBytes(addressData);
            getAddlPropertiesUsingReflection(cpr5);

            // The lookup key is the block number; a null result skips the governorate entries and
            // the name part of the address.
            string[] govName = LookupManager.GetGovernorateName(cpr5.BlockNo);

            if (govName != null)
            {
                smartcardData.MiscellaneousTextData.Add("GovernorateNameEnglish", govName[0]);
                smartcardData.MiscellaneousTextData.Add("GovernorateNameArabic", govName[1]);
            }

            // The same mixed-language text goes to both properties, because constructAddress
            // already joins English and Arabic names with a slash.
            string address = constructAddress(cpr5, govName);
            smartcardData.AddressEnglish = address;
            smartcardData.AddressArabic = address;

        }

        /// <summary>
        /// Joins the address parts in a fixed order, leaving out any that are null or empty.
        /// Example: BuildingNo "12", RoadNo "3" and all other parts empty give " Bldg #:12 Road
        /// :3".
        /// </summary>
        private string constructAddress(CPR5 cpr5, string[] govName)
        {
            StringBuilder sbAddress = new StringBuilder();
            // An empty FlatNo means there is no flat, and the part is omitted. Every part that
            // is present adds its own leading space, so the result may start with a space.
            string flaVill = (!string.IsNullOrEmpty(cpr5.FlatNo)) ? "Flat/Villa " + cpr5.FlatNo : "";
            sbAddress.Append(flaVill);
            string bldgNo = (string.IsNullOrEmpty(cpr5.BuildingNo)) ? "" : " Bldg #:" + cpr5.BuildingNo;
            sbAddress.Append(bldgNo);
            string bldgAlp = (string.IsNullOrEmpty(cpr5.BuildingAlpha)) ? "" : " Bldg Alpha:" + cpr5.BuildingAlpha;
            sbAddress.Append(bldgAlp);
            string road = (string.IsNullOrEmpty(cpr5.RoadNo)) ? "" : " Road :" + cpr5.RoadNo;
            sbAddress.Append(road);
            string roadName = (string.IsNullOrEmpty(cpr5.RoadName)) ? "" : " Rd Name :" + cpr5.RoadName + "/" + cpr5.RoadNameArabic;
            sbAddress.Append(roadName);
            string blockNo = (string.IsNullOrEmpty(cpr5.BlockNo)) ? "" : " Block #:" + cpr5.BlockNo;
            sbAddress.Append(blockNo);
            string blockName = (string.IsNullOrEmpty(cpr5.BlockName)) ? "" : " Block :" + cpr5.BlockName + "/" + cpr5.BlockNameArabic;
            sbAddress.Append(blockName);
            string govNo = (string.IsNullOrEmpty(cpr5.GovernorateNo)) ? "" : " Gov #:" + cpr5.GovernorateNo;
            sbAddress.Append(govNo);
            if (govName != null)
            {
                // The governorate name is added when the lookup returns its two entries, which
                // fetchAddressInfo reads whenever the array is non-null.
                if (govName.Length > 1)
                {
                    // An empty English name drops the whole part, even if the second entry holds
                    // text.
                    string govN = (string.IsNullOrEmpty(govName[0])) ? "" : " Gov Name:" + govName[0] + "/" + govName[1];
                    sbAddress.Append(govN);
                }
            }
            return sbAddress.ToString();
        }

        /// <summary>
        /// Photo and signature lie in one file, so a single select serves both reads.
        /// </summary>
        private void fetchBiometricInfo()
        {
            CPR3 cpr3 = new CPR3();
            if (IsIncludePhoto || IsIncludeSigature)
            {
                scReader.Transmit(SCUtil.ToByteArray(cpr3.SelectEFFileCommand), out Response);
            }

            if (IsIncludePhoto)
            {
                // The photo takes the first 4000 bytes of the file.
                byte[] photoData = readBinaryData(0, 4000);
                cpr3.parseBytes(photoData, 4000);
                smartcardData.Photo = cpr3.Photo;
            }

            if (IsIncludeSigature)
            {
                // The signature takes the 2000 bytes that follow the photo, from offset 4000.
                byte[] bSig = readBinaryData(4000, 2000);
                cpr3.parseBytes(bSig, 4000, 2000);
                smartcardData.Signature = cpr3.Signature;
            }
        }

        /// <summary>
        /// Reads the card file and turns its issue and expiry dates from yyyyMMdd into dd/MM/yyyy;
        /// a date of any other length leaves its field unset.
        /// </summary>
        private void fetchCardInfo()
        {
            var res = new byte[36];
            CPR2 cpr2 = new CPR2();
            log.DebugFormat("selecting Card EF -{0}", cpr2.SelectEFFileCommand);
            scReader.Transmit(SCUtil.ToByteArray(cpr2.SelectEFFileCommand), out Response);
            log.DebugFormat("selecting SELRODEX Applet-{0} successful", SCUtil.FromByteArray(Response));
            // The 36-byte array above is replaced by the array readBinaryData returns.
            res = readBinaryData(0, cpr2.EFSize);
            cpr2.parseBytes(res);

            if (cpr2.CardExpiryDate.Length == 8)
            {
                // Characters 6–7 give the day, 4–5 the month and 0–3 the year, so "YYYYMMDD"
                // becomes "DD/MM/YYYY".
                smartcardData.CardexpiryDate = string.Format("{0}/{1}/{2}", cpr2.CardExpiryDate.Substring(6, 2),
                    cpr2.CardExpiryDate.Substring(4, 2), cpr2.CardExpiryDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardexpiryDate);
            }
            log.DebugFormat("CExDae ={0}", cpr2.CardIssueDate);
            if (cpr2.CardIssueDate.Length == 8)
            {
                smartcardData.CardIssueDate = string.Format("{0}/{1}/{2}", cpr2.CardIssueDate.Substring(6, 2),
                    cpr2.CardIssueDate.Substring(4, 2), cpr2.CardIssueDate.Substring(0, 4));
                log.DebugFormat("CExDae# ={0}", smartcardData.CardIssueDate);
            }
        }

        /// <summary>
        /// Only the first employer's fields, the sponsor fields and the labour force lookup are
        /// copied into smartcardData.
        /// </summary>
        private void fetchEmploymentInfo()
        {
            CPR6 cpr6 = new CPR6();
            scReader.Transmit(SCUtil.ToByteArray(cpr6.SelectEFFileCommand), out Response);
            byte[] bW7 = readBinaryData(0, cpr6.EFSize);
            cpr6.parseBytes(bW7);
            var s = SCUtil.FromByteArray(bW7);
            smartcardData.EmploymentId = cpr6.EmployerNo1;
            smartcardData.EmploymentNameEnglish = cpr6.EmployerName1.Trim();
            smartcardData.EmploymentNameArabic = cpr6.EmployerName1Arabic.Trim();
            smartcardData.EmploymentFlag = cpr6.EmployerFlag1.Trim();
            smartcardData.OccupationEnglish = cpr6.OccupationDescription1.Trim();
            smartcardData.OccupationArabic = cpr6.OccupationDescription1Arabic.Trim();
            smartcardData.SponserId = cpr6.SponsorCPRNoorUnitNo.Trim();
            smartcardData.SponserNameEnglish = cpr6.SponsorName.Trim();
            smartcardData.SponserNameArabic = cpr6.SponsorNameArabic.Trim();

            getAddlPropertiesUsingReflection(cpr6);
            // When the lookup finds a value, the code reads entry 0 as the English name and entry
            // 1 as the Arabic name.
            var lfpName = LookupManager.LFPName(cpr6.LaborForceParticipation);
            if (lfpName != null)
            {
                smartcardData.MiscellaneousTextData.Add("LfpNameEnglish", lfpName[0]);
                smartcardData.MiscellaneousTextData.Add("LfpNameArabic", lfpName[1]);
            }
        }

        private void fetchTrafficInfo()
        {
        }

        /// <summary>
        /// Reads nationality from one immigration file and passport details from another, selecting
        /// each before reading it.
        /// </summary>
        private void fetchImmigrationInfo()
        {
            GDNPR1 gdnpr1 = new GDNPR1();
            scReader.Transmit(SCUtil.ToByteArray(gdnpr1.SelectEFFileCommand), out Response);
            // The out parameter inside readData replaces this array with the reply from Transmit;
            // parseBytes then uses only its first 3 bytes.
            byte[] bF = new byte[3];
            readData(0, 3, ref bF);
            gdnpr1.parseBytes(bF, 0, 3);

            smartcardData.NationalityCode = gdnpr1.Nationality;
            // When the lookup finds a value, entries 0–4 become text values and entry 5 is cast to
            // a byte array for the mini flag image.
            var countryArr = LookupManager.CountryNameAndIACOCode(smartcardData.NationalityCode);
            if (countryArr != null)
            {
                smartcardData.MiscellaneousTextData.Add("EnglishCountryName", countryArr[0].ToString());
                smartcardData.MiscellaneousTextData.Add("ArabicCountryName", countryArr[1].ToString());
                smartcardData.MiscellaneousTextData.Add("IACOCode", countryArr[2].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha2Code", countryArr[3].ToString());
                smartcardData.MiscellaneousTextData.Add("Alpha3Code", countryArr[4].ToString());

                smartcardData.MiscellaneousBinaryData.Add("CountryFlagMini", (byte[])countryArr[5]);
            }

            getAddlPropertiesUsingReflection(gdnpr1);

            GDNPR2 gdnpr2 = new GDNPR2();
            scReader.Transmit(SCUtil.ToByteArray(gdnpr2.SelectEFFileCommand), out Response);
            byte[] passportData = readBinaryData(0, gdnpr2.EFSize);
            gdnpr2.parseBytes(passportData);
            smartcardData.PassportNumber = gdnpr2.PassportNo;

            // Passport dates are converted the same way as the card dates, from yyyyMMdd to
            // dd/MM/yyyy.
            if (gdnpr2.IssueDate.Length == 8)
            {
                smartcardData.PassportIssueDate = string.Format("{0}/{1}/{2}", gdnpr2.IssueDate.Substring(6, 2),
                    gdnpr2.IssueDate.Substring(4, 2), gdnpr2.IssueDate.Substring(0, 4));
                log.DebugFormat("P-Issue date # ={0}", smartcardData.PassportIssueDate);
            }
            if (gdnpr2.ExpiryDate.Length == 8)
            {
                smartcardData.PassportExpiryDate = string.Format("{0}/{1}/{2}", gdnpr2.ExpiryDate.Substring(6, 2),
                    gdnpr2.ExpiryDate.Substring(4, 2), gdnpr2.ExpiryDate.Substring(0, 4));
                log.DebugFormat("P-Exp date# ={0}", smartcardData.PassportExpiryDate);
            }
            smartcardData.PassportType = gdnpr2.PassportType;
            getAddlPropertiesUsingReflection(gdnpr2);
        }

        /// <summary>
        /// Reads the personal file and builds the full names, gender and birth date; a failed read
        /// throws because nothing else can be filled.
        /// </summary>
        private void fetchPersonalInfo()
        {
            CPR1 cpr1 = new CPR1();
            scReader.Transmit(SCUtil.ToByteArray(cpr1.SelectEFFileCommand), out Response);

            byte[] data = readBinaryData(0, cpr1.EFSize);

            if (data == null)
                throw new Exception("Error in reading the smartcard.Card-V2.1 may not be active");
            cpr1.parseBytes(data);
            smartcardData.IdNumber = cpr1.CPRNO;

            //Process English names.
            string[] engNames = new[]
            {
                cpr1.FirstNameEnglish,
                cpr1.MiddleName1English,
                cpr1.MiddleName2English,
                cpr1.MiddleName3English,
                cpr1.MiddleName4English,
                cpr1.LastNameEnglish
            };

            // Each part that is not empty adds itself plus a space, and the Trim after the loop
            // removes the last space. Example: "A", "", "B" and three empty parts give "A B".
            // Concatenating onto a null property with an empty part still gives an empty string,
            // so that Trim never sees null.
            foreach (string eName in engNames)
            {
                log.DebugFormat("ENG Name=[{0}]", eName);
                // A null TrimEnd argument removes trailing whitespace only; leading spaces in an
                // English part are kept, while Arabic parts are trimmed at both ends.
                var eNameTrimmed = eName.TrimEnd(null);
                log.DebugFormat("ENG Name trimed=[{0}]", eNameTrimmed);
                smartcardData.EnglishFullName += (string.IsNullOrEmpty(eNameTrimmed)) ? "" : eNameTrimmed + " ";
                log.DebugFormat("English Name=[{0}]", smartcardData.EnglishFullName);
            }

            smartcardData.EnglishFullName = smartcardData.EnglishFullName.Trim();
            //process Arabic names
            string[] arbNames = new[]
            {
                cpr1.FirstNameArabic,
                cpr1.MiddleName1Arabic,
                cpr1.MiddleName2Arabic,
                cpr1.MiddleName3Arabic,
                cpr1.MiddleName4Arabic,
                cpr1.LastNameArabic
            };

            // As with the English name, the trailing separator is trimmed after the loop.
            foreach (string eName in arbNames)
            {
                string eNameTrimmed = eName.Trim();
                smartcardData.ArabicFullName += (string.IsNullOrEmpty(eNameTrimmed)) ? "" : eNameTrimmed + " ";
            }
            smartcardData.ArabicFullName = smartcardData.ArabicFullName.Trim();

            log.DebugFormat("Arabic Name ={0}", smartcardData.ArabicFullName);
            smartcardData.Gender = cpr1.Gender;
            string dob = cpr1.DateOfBirth;
            // The birth date is converted from yyyyMMdd to dd/MM/yyyy only when it has exactly 8
            // characters.
            if (dob.Length == 8)
            {
                smartcardData.BirthDate = string.Format("{0}/{1}/{2}", dob.Substring(6, 2), dob.Substring(4, 2),
                    dob.Substring(0, 4));
                log.DebugFormat("Birth Date={0}", smartcardData.BirthDate);
            }

            getAddlPropertiesUsingReflection(cpr1);
        }


        /// <summary>
        /// Sends a class 0x80 command asking for 8 bytes and returns the reply without its last two
        /// status bytes. A null reply or one of 2 bytes or fewer gives an empty string, and
        /// ReadCard then aborts.
        /// </summary>
        private string getCardSerialNumber()
        {
            var serialNumber = string.Empty;
            byte[] btSerial;
            CardCommand c = new CardCommand();
            c.CLA = 0x80;
            c.INS = 0xB8;
            c.P1 = 0x00;
            c.P2 = 0x00;
            c.Le = 0x08;
            scReader.Transmit(c.GenerateBytes(), out btSerial);

            if (btSerial != null && btSerial.Length > 2)
            {
                serialNumber = SCUtil.FromByteArray(btSerial, 0, btSerial.Length - 2);
            }

            return serialNumber;
        }

        /// <summary>
        /// Reads Length bytes starting at Offset with repeated reads of at most MAX_LENGTH bytes,
        /// placing each chunk at its relative position in the result. Example: Length equal to 2.5
        /// × MAX_LENGTH takes reads of MAX_LENGTH, MAX_LENGTH and 0.5 × MAX_LENGTH. Any failed
        /// transmit or parse returns null and drops the bytes already read; a Length of 0 returns
        /// an empty array.
        /// </summary>
        private byte[] readBinaryData(int Offset, int Length)
        {
            byte[] data;
            CardCommand c = new CardCommand();

            int lengthToRead = MAX_LENGTH;
            data = new byte[Length];
            var localindex = Offset;
            if (Length <= MAX_LENGTH)
            {
                lengthToRead = Length;
            }
            else
            {
                lengthToRead = MAX_LENGTH;
            }

            while (lengthToRead > 0)
            {
                c.Clear();
                c.CLA = 0x00;
                c.INS = 0xB0;
                // The offset is split into two bytes: element 1 goes into P1 and element 0 into
                // P2.
                var ones = getLowAndHighBytes(localindex);
                c.P1 = ones[1];
                c.P2 = ones[0];
                c.Le = lengthToRead;
                SmartCardResponseData.ClearData();
                if (scReader.Transmit(c.GenerateBytes(), out SmartCardResponseData.SCResponseData) != 0)
                {
                    return null;
                }

                if (!SmartCardResponseData.ParseResponseData())
                {
                    return null;
                }

                // Writes at localindex − Offset, so the result starts at index 0 whatever the file
                // offset is.
                Array.Copy(SmartCardResponseData.SCResponseData, 0, data, localindex - Offset, lengthToRead);
                localindex = localindex + lengthToRead;
                // The next request is the rest still unread, capped at MAX_LENGTH; it reaches 0
                // once Length bytes are copied, and that ends the loop.
                lengthToRead = (Length - (localindex - Offset)) > MAX_LENGTH ? MAX_LENGTH : Length - (localindex - Offset);
            }

            return data;
        }

        /// <summary>
        /// Sends a single read with no chunking and no status check; the caller gets the raw reply
        /// from Transmit through the parameter, which hides the Response field.
        /// </summary>
        private void readData(int Offset, int Length, ref byte[] Response)
        {
            CardCommand c = new CardCommand();

            c.CLA = 0x00;
            c.INS = 0xB0;
            var ones = getLowAndHighBytes(Offset);
            c.P1 = ones[1];
            c.P2 = ones[0];
            c.Le = Length;
            scReader.Transmit(c.GenerateBytes(), out Response);
        }
    }
}
