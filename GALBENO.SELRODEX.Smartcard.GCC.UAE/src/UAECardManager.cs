using System;
using GALBENO.SELRODEX.Smartcard.Extension;
using GALBENO.SELRODEX.Smartcard.Data;
using EmiratesId.AE.ReadersMgt;
using EmiratesId.AE.Utils;
using EmiratesId.AE.Exceptions;
using EmiratesId.AE.PublicData;

namespace GALBENO.SELRODEX.Smartcard.GCC.UAE
{
    /// <summary>
    /// UAE Card Manager
    /// </summary>
    public class UAECardManager : IExtension, ISmartcardReaderInterface
    {
   

        /// <summary>
        /// Flag to mention whether to include the address info in the results
        /// </summary>
        public bool IncludeAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to mention whether to include the employment info in the results
        /// </summary>
        public bool IncludeEmploymentInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to mention whether to include the health info in the results
        /// </summary>
        public bool IncludeHealth
        {
            get;
            set;
        }


        /// <summary>
        /// Flag to mention whether to include immigration info in the result
        /// </summary>
        public bool IncludeImmigrationInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to mention whether to include person info in the result
        /// </summary>
        public bool IncludePersonInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to mention whether to include photo in the result
        /// </summary>
        public bool IncludePhoto
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to mention whether to include signature in the result
        /// </summary>
        public bool IncludeSigature
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to mention whether to include traffic info in the result
        /// </summary>
        public bool IncludeTrafficInfo
        {
            get;
            set;
        }

        public bool IsSmartcardExtension
        {
            get { return true; }
        }

        public string LastError
        {
            get { throw new NotImplementedException(); }
        }

        public string PluginName
        {
            get { throw new NotImplementedException(); }
        }

        public object ReaderManager
        {
            set { throw new NotImplementedException(); }
        }

        public string[] SupportedATRs
        {
            get { return supportedATRs; }
        }

        /// <summary>
        /// This reader manager is static, so every instance of this class shares the same context
        /// and reader list.
        /// </summary>
        private static ReaderManagement readerMgr = new ReaderManagement();

        private static String[] supportedATRs = { "3B7A9500008065A2013001", "3B6A00008065A2013101", "3B7A9500008065A2*" };

        private const string EXTENSION_NAME = "UAE";

        /// <summary>
        /// Boolean flag to mention whether to include biometric support or not.
        /// SmartcardInterface will use this to initiate actions accordingly.
        /// </summary>
        public bool ToIncludeBiometricSupportInfo
        {
            get
            {
                // Always false. The setter below ignores any assigned value, so biometric support
                // is never advertised.
                return false;
            }
            set
            {
                //NOP setter
            }
        }
        /// <summary>
        /// Name of the extension
        /// </summary>
        public string ExtensionName
        {
            get
            {
                // This value is also written into CardCountry on every successful read.
                return EXTENSION_NAME;
            }
        }

        private SmartcardData smartcardData;

        /// <summary>
        /// Card data
        /// </summary>
        public SmartcardData SmartcardData
        {
            get
            {
                return smartcardData;
            }
        }


        /// <summary>
        /// Reads the SmartcardData of the currently available card, using the first available reader
        /// and populates the SmartcardDataProperty of this plugin
        /// </summary>
        /// <returns></returns>
        public bool ReadInsertedCard()
        {
            // Passing null makes the read fall back to the first discovered reader.
            return readUAECard(null);
        }

        /// <summary>
        /// Reads the smartcard insert into the reader specified in the argument.
        /// </summary>
        /// <param name="readerName"></param>
        /// <returns></returns>
        public bool ReadInsertedCard(string readerName)
        {
            return readUAECard(readerName);
        }

        public bool ReadInsertedCard(string readerName, string knownATRString)
        {
            return readUAECard(readerName);
        }

        public bool ReadInsertedCard(int readerId)
        {
            throw new System.NotImplementedException();
        }

        public bool ReadInsertedCard(string readerName, bool IsIncludePersonalInfo, bool IsIncludePhoto, bool IsIncludeSignature, bool IsIncludeEmplymentInfo, bool IsIncludeAddress, bool IsIncludeTrafficInfo, bool IsIncludeImmigrationInfo)
        {
            throw new System.NotImplementedException();
        }



        /// <summary>
        /// Checks whether the given ATR string is one of the supported ATR strings
        /// </summary>
        /// <returns>True if the ATR string is supported</returns>
        public bool IsATRSupported(string cardATR)
        {
            // An exact, case-sensitive comparison against each entry; an entry ending in '*' matches
            // every ATR that begins with the part before it. A null cardATR returns false.
            return Array.Exists<string>(supportedATRs, delegate(string s) { return s.EndsWith("*") ? cardATR != null && cardATR.StartsWith(s.TrimEnd('*')) : s.Equals(cardATR); });
        }


        /// <summary>
        /// This method does read the card present of the provided reader name
        /// </summary>
        /// <param name="readerName"></param>
        /// <returns></returns>
        private bool readUAECard(string readerName)
        {


            // A fresh record is created before any card access, so data from an earlier read is
            // dropped even if this read then fails.
            smartcardData = new SmartcardData();
            try
            {
                // initiating context for resource management
                readerMgr.EstablishContext();

                // assume always, the first reader will be the subject device
                String currentReaderName = readerName;

                // Discovery has to run before choosing or selecting a reader, so the Readers list
                // and the lookup by name reflect the readers attached now.
                readerMgr.DiscoverReaders();
                // A null or empty name means the first reader found by DiscoverReaders is used. If
                // no reader is present, indexing the empty array throws IndexOutOfRangeException,
                // which is not wrapped below.
                if (String.IsNullOrEmpty(readerName))
                {
                    PCSCReader[] readers = readerMgr.Readers;
                    currentReaderName = readers[0].ReaderName; // just take on reader to the device
                }

                PCSCReader currentReader = readerMgr.SelectReaderByName(currentReaderName);

                currentReader.IsConnected();
                ATRSetting.Is_UAE_Card(currentReader.ATR);

                PublicDataFacade publicDataFacade = currentReader.GetPublicDataFacade();

                // Only the second flag varies, following IncludePhoto, so the photo is fetched
                // from the card only when the caller asked for it. The other flags are fixed.
                CardHolderPublicData cardHolder = publicDataFacade
                    .ReadPublicData(false, this.IncludePhoto, true, true, false);

                smartcardData.CardCountry = EXTENSION_NAME;
                // Commas in the names are turned into spaces, so "A,B,C" becomes "A B C". The
                // Arabic name gets the same treatment on the next line.
                smartcardData.EnglishFullName = Utils.ByteArrayToUTF8String(cardHolder.FullName).Replace(',', ' ');
                smartcardData.ArabicFullName = Utils.ByteArrayToUTF8String(cardHolder.ArabicFullName).Replace(',', ' ');
                smartcardData.Gender = Utils.ByteArrayToUTF8String(cardHolder.Sex);
                smartcardData.CardIssueDate = Utils.ByteArrayToStringDate(cardHolder.IssueDate);
                smartcardData.BirthDate = Utils.ByteArrayToStringDate(cardHolder.DateOfBirth);
                smartcardData.IdNumber = Utils.ByteArrayToUTF8String(cardHolder.IdNumber);
                smartcardData.CardexpiryDate = Utils.ByteArrayToStringDate(cardHolder.ExpiryDate);
                smartcardData.NationalityCode = Utils.ByteArrayToUTF8String(cardHolder.Nationality);
                // When the photo is not requested, Photo keeps the default of the new record.
                if(IncludePhoto)
                smartcardData.Photo = cardHolder.Photography;
                // NUL characters are stripped from both ends of the occupation. Other fields are
                // kept exactly as decoded.
                smartcardData.OccupationEnglish = Utils.ByteArrayToUTF8String(cardHolder.Occupation).Trim(new char[] { '\0' });
                smartcardData.SponserNameEnglish = Utils.ByteArrayToUTF8String(cardHolder.SponsorName);
                // Only the first two bytes of SponsorNumber are read, as a signed 16-bit value in
                // the machine's byte order. On little-endian hardware the bytes 0x01 0x02 give
                // 513, and values above 32767 come out negative. Fewer than two bytes throws an
                // ArgumentException.
                smartcardData.SponserId = BitConverter.ToInt16(cardHolder.SponsorNumber, 0).ToString();

                return true;
            }
            catch (MiddlewareException ex)
            {

                // Only MiddlewareException is wrapped, with the original as the inner exception.
                // Any other exception reaches the caller unchanged.
                throw new ApplicationException("UAE MiddlewareException", ex);
            }
            finally
            {
                // The context is closed on every way out, the exceptions included.
                readerMgr.CloseContext();
            }
            
        }

        /// <summary>
        /// Captures the biometric on the provided reader. This will not work in any cases with this kit.
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="fingerId">Fingerprint identifier</param>
        /// <returns></returns>
        public bool GetMOCBiometricInfo(string readerName, out int fingerId)
        {
            throw new System.NotImplementedException();
        }


        /// <summary>
        /// Verifies the fingerprint provided here with fingerprint inside the card.
        /// </summary>
        /// <param name="readerName">Card reader name</param>
        /// <param name="biometricInfo">Fingerprint to verify</param>
        /// <returns></returns>
        public bool VerifyBiometricInfoWithImageArray(string readerName, byte[] biometricInfo)
        {
            throw new NotImplementedException();
        }

        public bool CaptureAndVerifyFingerprint(string readerName)
        {
            throw new System.NotImplementedException();
        }

    }
}
