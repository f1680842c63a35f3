/*
 * Reads a Qatar ID card through the QR_GCC_IDC library and maps its biographic fields into a
 * SmartcardData object exposed through the extension interface. The three working ReadInsertedCard
 * overloads all call ReadQATCards, which writes straight into the smartcardData field that the
 * SmartcardData property returns. ReadQATCards connects, reads the biographic record, reformats
 * its dates, reads the portrait only when IncludePhoto is set, then disconnects. The remaining
 * reader-interface members throw NotSupportedException, and of the Include flags only IncludePhoto
 * is read here.
 */
using System;

using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Extension;
using Microsoft.Win32;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using System.Configuration.Assemblies;
using System.Reflection;
using log4net.Appender;
using log4net;
using QR_GCC_IDCFW;

namespace GALBENO.SELRODEX.Smartcard.GCC.QAT
{
    public sealed class QATCardManager : IExtension, ISmartcardReaderInterface
    {
        
        const string EXTENSION_NAME="QAT";
        private static readonly ILog logger = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Level flags are captured once when the type initializes, so later changes to the
        /// logger's level are not seen by these checks.
        /// </summary>
        private static readonly bool isDebugEnabled = logger.IsDebugEnabled;
        private static readonly bool isErrorEnabled = logger.IsErrorEnabled;
        private static readonly bool isFatalEnabled = logger.IsFatalEnabled;
        private static readonly bool isInfoEnabled = logger.IsInfoEnabled;
        private static readonly bool isWarnEnabled = logger.IsWarnEnabled;


        #region IExtension Members

        /// <summary>
        /// The getter always returns false and the setter discards its value.
        /// </summary>
        public bool ToIncludeBiometricSupportInfo
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }
        private SmartcardData smartcardData;


        public string ExtensionName
        {
            get { return EXTENSION_NAME; }
        }

        public bool IncludeHealth { get; set; }

        public bool IncludeEmploymentInfo { get; set; }

        public bool IncludeImmigrationInfo { get; set; }

        public bool IncludePersonInfo { get; set; }

        public bool IncludePhoto { get; set; }

        public bool IncludeSigature { get; set; }

        public bool IncludeTrafficInfo { get; set; }

        public bool IncludeAddress { get; set; }

        public SmartcardData SmartcardData
        {
            get
            {
                return smartcardData;
            }
        }

        /// <summary>
        /// SupportedATRs returns this array itself, so a caller can change its entries for every
        /// later reader.
        /// </summary>
        private string[] supportedATRs = new string[] { "3B959540FFD0","3B959540FFD0001A0101"};

        #endregion
        #region ISmartcardReaderInterface Members

        public bool ReadInsertedCard()
        {
            // A null reader name is passed through unchanged to QRAuthenticateandConnect.
            return ReadQATCards(null, out smartcardData);
        }

        public bool ReadInsertedCard(string readerName)
        {
            return ReadQATCards(readerName, out smartcardData);
        }

        /// <summary>
        /// knownATRString is ignored; this behaves exactly like the readerName-only overload.
        /// </summary>
        public bool ReadInsertedCard(string readerName, string knownATRString)
        {
            return ReadQATCards(readerName, out smartcardData);
        }

        /// <summary>
        /// Because callers pass the smartcardData field as the out argument, the assignment below
        /// replaces it with an empty object before reading starts, so a failed read leaves that
        /// empty object behind. The method returns true on success and otherwise throws an
        /// ApplicationException; the underlying exception is only logged.
        /// </summary>
        public  bool ReadQATCards(string readerName, out SmartcardData smartCardData)
        {
            smartCardData = new SmartcardData();
            bool retVal;
            QR_GCC_IDCFW.QR_GCC_IDC smartcard = new QR_GCC_IDCFW.QR_GCC_IDC();
            try
            {
                if (isInfoEnabled)
                {
                    logger.Info("*****Started Reading Qatar Id Card *****");
                }


                // Throwing here sends control to the catch below, which logs again and replaces
                // this message with the generic reading error.
                if (!smartcard.QRAuthenticateandConnect(readerName))
                {
                    logger.Error("QRAuthenticateandConnect Failed");
                    throw new ApplicationException("Error Opening Qatar Card");
                }

                BgrphData bgrphData = smartcard.QRReadBgrphData();
                if (isInfoEnabled)
                {
                    logger.Info("Reading of Bgrph Data Successful");
                }


                smartCardData.CardCountry = ExtensionName;
                smartCardData.IdNumber = bgrphData.QID_En;
                smartCardData.EnglishFullName = bgrphData.Name_En;
                // Trim removes NUL characters from both ends of the Arabic name.
                smartCardData.ArabicFullName = bgrphData.Name_Ar.Trim('\0');
                smartCardData.Gender = bgrphData.Sex;

                // "05-03-1990" matches the first format, "05/03/1990" the second and "5-3-1990"
                // the third; each yields "05/03/1990". In both parse and output, '/' stands for
                // the current culture's date separator, so a literal slash is matched and written
                // only where that separator is '/'.
                string[] formats = { "dd-MM-yyyy", "dd/MM/yyyy", "d-M-yyyy" };
                DateTime validDate;

                if (DateTime.TryParseExact(bgrphData.DateOfExpiry, formats, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out validDate))
                {
                    smartCardData.CardexpiryDate = validDate.ToString("dd/MM/yyyy");
                }
                else
                {
                    // An unparseable expiry leaves CardexpiryDate unset and reading continues.
                    logger.Warn("Error In Parsing Date to Format dd/MM/yyyy " + bgrphData.DateOfExpiry);
                }
                

                DateTime birthDate;

                if (DateTime.TryParseExact(bgrphData.DateOfBirth, formats, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out birthDate))
                {
                    smartCardData.BirthDate = birthDate.ToString("dd/MM/yyyy");
                }
                else
                {
                    logger.Warn("Error In Parsing Date to Format dd/MM/yyyy " + bgrphData.DateOfBirth);
                }

                smartCardData.NationalityCode = bgrphData.Nationality_En;

                // IncludePhoto must be set before the read; a portrait failure aborts the whole
                // read, not just the photo.
                if (IncludePhoto)
                {

                    smartCardData.Photo = smartcard.QRReadPortrait();
                }
                // Disconnect happens before the success log so the reader is released even if
                // logging is slow.
                smartcard.QRDisconnect();
                if (isInfoEnabled)
                {
                    logger.Info("*** Completed Reading of Qatar Id Card **");
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                logger.Error("Error In Reading Qatar Card",ex);
                // The reader connection made before the failure is released.
                smartcard.QRDisconnect();
                // Callers therefore never see a false return; every failure arrives as this
                // exception.
                throw new ApplicationException("Error In Reading Inserted Qatar Card");
            }
            return retVal;
        }

        #endregion
        public bool IsSmartcardExtension
        {
            get { return true; }
        }
        #region ISmartcardReaderInterface Members


        public string LastError
        {
            // No error text is kept, so reading this property always throws.
            get { throw new NotSupportedException(); }
        }

        public string[] SupportedATRs
        {
            get { return supportedATRs; }
        }

        public bool ReadInsertedCard(int readerId)
        {
            throw new NotSupportedException();
        }

        public bool ReadInsertedCard(string readerName, bool IsIncludePersonalInfo, bool IsIncludePhoto, bool IsIncludeSignature, bool IsIncludeEmplymentInfo, bool IsIncludeAddress, bool IsIncludeTrafficInfo, bool IsIncludeImmigrationInfo)
        {
            throw new NotSupportedException();
        }

        public bool IsATRSupported(string cardATR)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Write-only property whose setter always throws.
        /// </summary>
        public object ReaderManager
        {
            set { throw new NotSupportedException(); }
        }

        public bool GetMOCBiometricInfo(string readerName, out int fingerId)
        {
            throw new NotSupportedException();
        }

        public bool VerifyBiometricInfoWithImageArray(string readerName, byte[] biometricInfo)
        {
            throw new NotSupportedException();
        }

        public bool CaptureAndVerifyFingerprint(string readerName)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
