/*
 * Reads a KSA card through the SmartcardManager singleton and maps its basic personal data into
 * the SmartcardData object exposed by the SmartcardData property. The overloads that read a card
 * all lead into ReadInsertedCard(string), which calls readKSACards up to ten times until one
 * attempt succeeds. Each attempt selects a reader, using the first listed one when no name is
 * given, then reads the basic data, fills in name and gender, and fetches the photo only when
 * IncludePhoto is set. Exceptions during an attempt are logged and turned into a false result
 * rather than thrown to the caller.
 */
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Extension;
using log4net;
using SmartCardLibraryV3;
using System;

namespace GALBENO.SELRODEX.Smartcard.GCC.KSA
{
    public sealed class KSACardManager : IExtension, ISmartcardReaderInterface
    {

        private static readonly log4net.ILog logger = GALBENO.SELRODEX.Smartcard.SharedLogger.LogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        private const string EXTENSION_NAME = "KSA";
        /// <summary>
        /// readKSACards writes this field directly through its out parameter and replaces it with a
        /// new object at the start of every attempt, so after a failed read it may hold partly
        /// filled data.
        /// </summary>
        private SmartcardData smartcardData;
        public SmartcardData SmartcardData
        {
            get
            {
                return smartcardData;
            }
        }

        public bool ReadInsertedCard()
        {
            // Passing null makes readKSACards use the first reader that the manager lists.
            return ReadInsertedCard(null);
        }

        #region Properties
        public string ExtensionName
        {
            get
            {
                return EXTENSION_NAME;
            }
        }
        public bool IncludeAddress { get; set; }

        public bool IncludeEmploymentInfo { get; set; }

        public bool IncludeHealth { get; set; }

        public bool IncludeImmigrationInfo { get; set; }

        public bool IncludePersonInfo { get; set; }

        public bool IncludePhoto { get; set; }

        public bool IncludeSigature { get; set; }

        public bool IncludeTrafficInfo { get; set; }

        public bool IsSmartcardExtension
        {
            get { throw new NotImplementedException(); }
        }

        public string LastError
        {
            get { throw new NotImplementedException(); }
        }

        public object ReaderManager
        {
            set
            {
                throw new NotImplementedException();
            }
        }
        public string[] SupportedATRs
        {
            get { return supportedATRs; }
        }

        /// <summary>
        /// These strings are only returned by SupportedATRs; the reading path does not compare the
        /// card's ATR against them.
        /// </summary>
        private string[] supportedATRs = { "3BFF9500FFC00A31FE4D8031E06B0420050252555555",
        "3BFF9600FFC00A31FE4D8031E06B0420050252555555",
        "3B6F00008031E06B0406050215555555555555",
        "3B6F00008031E06B0420050230555555555555"};

        #endregion

        #region Functions
        public bool IsATRSupported(string cardATR)
        {
            throw new NotImplementedException();
        }

       
        public bool ReadInsertedCard(String readerName)
        {
            bool isSmartcardRead=false;

            // Each pass decrements the counter before the loop test, so there are at most ten
            // attempts. Success on the third attempt leaves the counter at 7 in the final log
            // line, and ten failures leave it at 0.
            int retryCount = 10;
            do
            {
                logger.InfoFormat("Reading KSA Card, Retry Count={0}", retryCount);

                isSmartcardRead = readKSACards(readerName, out smartcardData);

                logger.InfoFormat("Reading KSA Card, Retry Count={0},Result={1}", retryCount, isSmartcardRead);


                retryCount--;

            } while (retryCount > 0 && isSmartcardRead == false);

            logger.InfoFormat("Reading done for KSA, Result={0},retry Count={1}",isSmartcardRead,retryCount);
            return isSmartcardRead;

        }


        public bool ReadInsertedCard(String readerName, String knownATRString)
        { return ReadInsertedCard(readerName); }

        public bool ReadInsertedCard(int readerId)
        {
            throw new NotImplementedException();
        }

        #endregion
        public bool ReadInsertedCard(string readerName, bool IsIncludePersonalInfo, bool IsIncludePhoto, bool IsIncludeSignature, bool IsIncludeEmplymentInfo, bool IsIncludeAddress, bool IsIncludeTrafficInfo, bool IsIncludeImmigrationInfo)
        {
            throw new NotImplementedException();
        }

        private Boolean readKSACards(string readerName, out SmartcardData smartCardData)
        {
            SmartcardManager manager = SmartcardManager.GetManager();

            // A fresh object is created per attempt, so values from an earlier failed attempt
            // never carry over.
            smartCardData = new SmartcardData();
            try
            {
                manager.setReaderName(readerName);
                // The null name is first passed to the manager and then replaced by the first
                // connected reader's name, so this check must stay after setReaderName.
                if (readerName == null)
                {
                    string readerNameConnected = (string)manager.ListReaders()[0];
                     manager.setReaderName(readerNameConnected);
                }

                BasicUserData ksaCardData = manager.ReadBasicPersonalData();
                // The English full name is used when present; otherwise the resident's English
                // name is used instead.
                smartCardData.EnglishFullName = ksaCardData.FullNameE == null ? ksaCardData.ResidentNameE : ksaCardData.FullNameE;
                smartCardData.ArabicFullName = ksaCardData.FullArabicName;
                smartCardData.CardexpiryDate = ksaCardData.CardExpirationG;
                smartCardData.BirthDate = ksaCardData.DateofBirthG;
                smartCardData.CardCountry = EXTENSION_NAME;
                // Gender starts as "M" and changes only for card code "2"; code "1" and any other
                // value give "M".
                smartCardData.Gender = "M";
                if (ksaCardData.Gender == "1")
                {
                    smartCardData.Gender = "M";
                }
                else if (ksaCardData.Gender == "2")
                {
                    smartCardData.Gender = "F";
                }
                smartCardData.NationalityCode = EXTENSION_NAME;
                // The photo is read only on request, so the extra card access is skipped when it
                // is not needed.
                if (this.IncludePhoto)
                {
                    smartCardData.Photo = manager.GetImage();
                }
            }
            catch (Exception error)
            {
                // Any exception from reader selection, data reading or image retrieval ends the
                // attempt with false, which lets the retry loop try again.
                logger.Error("KSAException", error);
                return false;
            }
            return true;

        }



        // - - - - - BIOMETRIC INVOLVEMENT - - - - - //

        public bool GetMOCBiometricInfo(String readerName, out Int32 fingerId)
        {
            throw new NotImplementedException();
        }

        public bool VerifyBiometricInfoWithImageArray(String readerName, Byte[] biometricInfo)
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// The getter always returns false, and the setter discards the value it is given.
        /// </summary>
        public bool ToIncludeBiometricSupportInfo { get { return false; } set { } }

        public Boolean CaptureAndVerifyFingerprint(String readerName)
        {
            throw new NotImplementedException();
        }

    }
}
