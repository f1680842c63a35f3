using System;
using GALBENO.SELRODEX.Smartcard.Data;

namespace GALBENO.SELRODEX.Smartcard.Extension
{
    public interface ISmartcardReaderInterface
    {
        /// <summary>
        /// Once a visa is inserted, it will read the relevant fields and return fields. ReadCard reads only known fields.
        /// returns false if any issue is there during reading the card.
        /// Use LastError to get errors.
        /// </summary>   
        bool ReadInsertedCard();

        /// <summary>
        /// Reads the inserted visa form a specified reader.
        /// </summary>
        /// <param name="readerName"></param>
        /// <returns></returns>
        bool ReadInsertedCard(string readerName);

        /// <summary>
        /// Reads the inserted visa form a specified reader.
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="knownATRString"></param>
        /// <returns></returns>
        bool ReadInsertedCard(string readerName, string knownATRString);

        /// <summary>
        /// Reads the inserted visa form a specified reader.
        /// </summary>
        /// <param name="readerId"></param>
        /// <returns></returns>
        bool ReadInsertedCard(int readerId);

        /// <summary>
        /// Returns last Error when working with Smartcard.
        /// </summary>
        string LastError { get;}

        /// <summary>
        /// returns the data on the card.
        /// Usually needs to be called after calling ReadCard()... over here, for each list of fields,
        /// use the boolean properties to indicate what fields to read . If any field is not read,  ReadCard()
        /// falsely indicates that item is not read.
        /// </summary>
        SmartcardData SmartcardData { get;}

        /// <summary>
        /// Returns true, if ATR of card is among one of the supported ATRs below.
        /// </summary>
        /// <param name="cardATR"></param>
        /// <returns></returns>
        bool IsATRSupported(string cardATR);

        /// <summary>
        /// Returns all supported ATRs. This is also used to detect whether a supported smartcard has been inserted or not.
        /// </summary>
        String[] SupportedATRs { get; }

        /// <summary>
        /// Indicates, if Address info should also be read.
        /// </summary>
        bool IncludeAddress { get; set; }

        /// <summary>
        /// Indicates, if BiometricSupport related info should also be read.
        /// </summary>
        bool ToIncludeBiometricSupportInfo { get; set; }

        /// <summary>
        /// Indicates, if Employment Info related info should also be read.
        /// </summary>
        bool IncludeEmploymentInfo { get; set; }

        /// <summary>
        /// Indicates, if Travel Health related info should also be read.
        /// </summary>
        bool IncludeHealth { get; set; }

        /// <summary>
        /// Indicates, if Immigration related info should also be read.
        /// </summary>
        bool IncludeImmigrationInfo { get; set; }

        /// <summary>
        /// Indicates, if Person related info should also be read.
        /// </summary>
        bool IncludePersonInfo { get; set; }

        /// <summary>
        /// Indicates, if photo should also be read.
        /// Note: If you turn this on, it will slow down reading speed.
        /// </summary>
        bool IncludePhoto { get; set; }

        /// <summary>
        /// Indicates, if Signature should also be read.
        /// Note: If you turn this on, it will slow down reading speed.
        /// </summary>
        bool IncludeSigature { get; set; }

        /// <summary>
        /// Indicates, if Traffic Info related info should also be read.
        /// </summary>
        bool IncludeTrafficInfo { get; set; }

        /// <summary>
        /// Write-only and untyped, so each extension must cast the value itself.
        /// </summary>
        object ReaderManager { set; }

        /// <summary>
        /// For 3GPP supported cards, this method will read the matching and non-matching fingerId.
        /// </summary>
        bool GetMOCBiometricInfo(string readerName, out int fingerId);

        /// <summary>
        /// Captures a fingerprint and verifies it against the card.
        /// </summary>    
        bool CaptureAndVerifyFingerprint(string readerName);

        /// <summary>
        /// Verifies the given biometric info against the card.
        /// </summary>    
        /// <returns></returns>
        bool VerifyBiometricInfoWithImageArray(string readerName, Byte[] biometricInfo);
    }
 }
