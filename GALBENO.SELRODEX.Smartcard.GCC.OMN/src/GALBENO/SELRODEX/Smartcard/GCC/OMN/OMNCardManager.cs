#region using System namespace
using System;
using System.Reflection;
using omsc;
using log4net;
#endregion using

#region using project specific references
using GALBENO.SELRODEX.Smartcard.Extension;
using GALBENO.SELRODEX.Smartcard.Data;
#endregion using


namespace GALBENO.SELRODEX.Smartcard.GCC.OMN
{
    /// <summary>
    /// This is the OMN Smart Card Extension supporting Oman Civil Id cards
    /// </summary>
    public sealed class OMNCardManager : IExtension, ISmartcardReaderInterface
    {
        // log instance necessary for log4net
        private static readonly ILog logger = 
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This value is returned as the extension name and is also written into card records.
        /// </summary>
        private const string EXTENSION_NAME = "OMN";

        #region IExtension Members

        public string ExtensionName
        {
            get { return EXTENSION_NAME; }
        }

        #endregion

        #region ISmartcardReaderInterface Members


        /// <summary>
        /// Indicate whether to include address information
        /// </summary>
        public bool IncludeAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include employment info
        /// </summary>
        public bool IncludeEmploymentInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include health information
        /// </summary>
        public bool IncludeHealth
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include immigration information
        /// </summary>
        public bool IncludeImmigrationInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include person information
        /// </summary>
        public bool IncludePersonInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include photo
        /// </summary>
        public bool IncludePhoto
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include signature
        /// </summary>
        public bool IncludeSigature
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether to include traffic information
        /// </summary>
        public bool IncludeTrafficInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Is this an smartcard reader extension
        /// </summary>
        public bool IsSmartcardExtension
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Biometric support information is not provided by this extension
        /// </summary>
        public bool ToIncludeBiometricSupportInfo
        {
            // This always reports false. The setter discards any value assigned to it.
            get
            {
                return false;
            }
            set
            {
            }
        }


        /// <summary>
        /// Last error msg
        /// </summary>
        public string LastError
        {
            // Errors are reported through the return value and the log, not through this property.
            get { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// the reader manager
        /// </summary>
        public object ReaderManager
        {
            set { throw new System.NotSupportedException(); }
        }


        /// <summary>
        /// The smart card data.
        /// This property holds the ID information. Use a SmartcardDataParser to filter out the 
        /// information you want for your application
        /// </summary>
        public SmartcardData SmartcardData
        {
            get { return smartcardData; }
        }


        /// <summary>
        /// Read the ID Card previously inserted in the connected reader.
        /// This function Does not work in this extension.
        /// </summary>
        /// <returns>true if successfully read card</returns>
        public bool ReadInsertedCard()
        {
            // Reading needs a reader name. Use one of the overloads that take a string.
            throw new System.NotSupportedException();	
        }

        /// <summary>
        /// The supported ATRs in this extension
        /// </summary>
        public string[] SupportedATRs
        {
            get
            {
                return supportedATRs;
            }
        }

        /// <summary>
        /// Check if this Smart Card ATR is supported by this extension
        /// This function does not work in this extension
        /// </summary>
        public bool IsATRSupported(string cardATR)
        {
            throw new System.NotSupportedException();
        }


        /// <summary>
        /// Read the ID Card previously inserted in the connected reader.
        /// </summary>
        /// <param name="readerName">the reader name which contains the Id Card</param>
        /// <returns>true if successfully read card</returns>
        public bool ReadInsertedCard(string readerName)
        {
            // The reader name is the only input used for reading.
            return ReadOmanIdCards(readerName,out smartcardData);
        }

        /// <summary>
        /// Read the ID Card previously inserted in the connected reader.
        /// </summary>
        /// <param name="readerName">the reader name which contains the Id Card</param>
        /// <param name="knownATRString">the known ATR value</param>
        /// <returns>true if successfully read card</returns>
        public bool ReadInsertedCard(string readerName, string knownATRString)
        {
            // The known ATR is ignored. The card is read the same way as with the reader name
            // alone.
            return ReadOmanIdCards(readerName, out smartcardData);
        }

        /// <summary>
        /// Read the ID Card previously inserted in the connected reader.
        /// Function Does not work for this extension
        /// </summary>
        /// <param name="readerId">the reader Id</param>
        /// <returns>true if successfully read card</returns>
        public bool ReadInsertedCard(int readerId)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Read Inserted Card with filter flags
        /// </summary>
        public bool ReadInsertedCard(string readerName, bool IsIncludePersonalInfo, bool IsIncludePhoto, bool IsIncludeSignature, bool IsIncludeEmplymentInfo,
                    bool IsIncludeAddress, bool IsIncludeTrafficInfo, bool IsIncludeImmigrationInfo)
        {
            // The include flags are ignored. The same fields are always read, whatever is
            // requested.
            return ReadOmanIdCards(readerName, out smartcardData);
        }


        // the smart card data
        private SmartcardData smartcardData;

        /// <summary>
        /// This fills a fresh record on every call. It returns false, with an empty record, when
        /// the library reports error code 3. Exceptions from loading or reading the library are not
        /// caught here.
        /// </summary>
        private bool loadOMNAssemblyAndReadCard(string readerName, out SmartcardData smartcardData)
        {
            Assembly omscAssembly = Assembly.Load("omsc");
            smartcardData = new SmartcardData();

            if (omscAssembly == null)
            {
                throw new System.ApplicationException("Unable to load OMN Assembly");
            }
            else
            {
                Type omscType = omscAssembly.GetType("omsc.omscGcc");
                // The library type is built through reflection with a single empty-string
                // argument. If the type name is not found, GetType returns null and CreateInstance
                // throws.
                object omscObject = Activator.CreateInstance(omscType, new object[] { "" });
                
                // This reads the card in the named reader. It must run before any of the
                // properties below are read.
                omscType.InvokeMember("start", BindingFlags.InvokeMethod, null, omscObject, new object[] { readerName });

                // The property is looked up by name, and reflection lookup is case-sensitive. This
                // reads "ErrorCode", not the separate "errorCode" member.
                int errorCode = (int)omscType.GetProperty("ErrorCode").GetValue(omscObject, null);
                // Only code 3 is treated as a failed read. Any other code goes on to read the
                // fields, so they may be empty or null.
                if (errorCode == 3)
                {
                    logger.WarnFormat("OMN card reading error");
                    return false;
                }

                string CivilNumber = (string)omscType.GetProperty("CivilNumber").GetValue(omscObject, null);
                string CardSerialNumber = (string)omscType.GetProperty("CardSerialNumber").GetValue(omscObject, null);
                string CardExpiryDate = (string)omscType.GetProperty("CardExpiryDate").GetValue(omscObject, null);
                string CardIssueDate = (string)omscType.GetProperty("CardIssueDate").GetValue(omscObject, null);
                string NameArb = (string)omscType.GetProperty("NameArb").GetValue(omscObject, null);
                string NameEng = (string)omscType.GetProperty("NameEng").GetValue(omscObject, null);
                string NationalityEng = (string)omscType.GetProperty("NationalityEng").GetValue(omscObject, null);
                string GenderEng = (string)omscType.GetProperty("GenderEng").GetValue(omscObject, null);
                string DateOfBirth = (string)omscType.GetProperty("DateOfBirth").GetValue(omscObject, null);

                smartcardData.IdNumber = CivilNumber;
                smartcardData.CardSerialNumber = CardSerialNumber;
                smartcardData.EnglishFullName = NameEng;
                smartcardData.ArabicFullName = NameArb;
                // The reader returns dates as eight digits, year then month then day, and this
                // rewrites them as day/month/year. Characters 0 to 3 are the year, 4 to 5 the
                // month and 6 to 7 the day. For input "YYYYMMDD" the output is "DD/MM/YYYY". A
                // value shorter than eight characters throws ArgumentOutOfRangeException, and a
                // null value throws NullReferenceException.
                smartcardData.CardIssueDate = CardIssueDate.Substring(6, 2) +
                                              "/" + CardIssueDate.Substring(4, 2) +
                                              "/" + CardIssueDate.Substring(0, 4);
                smartcardData.CardexpiryDate = CardExpiryDate.Substring(6, 2) +
                                               "/" + CardExpiryDate.Substring(4, 2) +
                                               "/" + CardExpiryDate.Substring(0, 4);
                smartcardData.BirthDate = DateOfBirth.Substring(6, 2) +
                                          "/" + DateOfBirth.Substring(4, 2) +
                                          "/" + DateOfBirth.Substring(0, 4);
                // The nationality code is set only for holders whose nationality contains "OMANI"
                // in any case. For everyone else the record keeps its default value. A null value
                // throws.
                if (NationalityEng.ToUpper().Contains("OMANI"))
                {
                    smartcardData.NationalityCode = EXTENSION_NAME;
                }
                
                // The check is case-sensitive. Any value without "Female", including empty text,
                // becomes "M". A null value throws.
                if (GenderEng.Contains("Female"))
                { smartcardData.Gender = "F"; }
                else
                { smartcardData.Gender = "M"; }

                // The extension name serves as both the card country and the nationality code for
                // Omani holders. Changing it changes both values.
                smartcardData.CardCountry = EXTENSION_NAME;
                smartcardData.CardVersion = "Version 1";

                
                logger.DebugFormat("OMN Reading done");
                return true;

            }
        }

        /// <summary>
        /// Both callers pass the class field, so every read replaces the previous card's data. A
        /// failed read leaves an empty record, not the last good one.
        /// </summary>
        private bool ReadOmanIdCards(string readerName, out SmartcardData smartcardData)
        {

            smartcardData = new SmartcardData();
            return loadOMNAssemblyAndReadCard(readerName,out smartcardData);
        }

        /// <summary>
        /// This is the only ATR listed as supported. IsATRSupported does not check against it.
        /// </summary>
        private string[] supportedATRs = new string[]{"3B7A9400008065A2012001"};

        #region Biometric data handling functions

        /// <summary>
        /// Fingerprint operations are not supported by this extension and always throw.
        /// </summary>
        public bool GetMOCBiometricInfo(string readerName, out int fingerId)
        {
            throw new System.NotSupportedException();
        }

        public bool VerifyBiometricInfoWithImageArray(string readerName, byte[] biometricInfo)
        {
            throw new System.NotSupportedException();	
        }

        public bool CaptureAndVerifyFingerprint(string readerName)
        {
            throw new System.NotSupportedException();	
        }
        #endregion

        #endregion


    }

}
