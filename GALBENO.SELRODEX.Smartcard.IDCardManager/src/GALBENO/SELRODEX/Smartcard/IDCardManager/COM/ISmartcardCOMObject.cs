using System.Runtime.InteropServices;
using GALBENO.SELRODEX.Smartcard.Data;

namespace GALBENO.SELRODEX.Smartcard.IDCardManager.COM {
    /// <summary>
    /// This is the default dispatch interface of CardManager, and late-bound callers bind to the
    /// explicit DispIds. Changing one breaks existing scripts. The ids are hex, so after 0x10000009
    /// comes 0x10000010, and 0x1000000A to 0x1000000F are unused.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("E89D7DEB-F9B6-4060-9B73-A3E3B60915E0")]
    [ComVisible(true)]
    public interface ISmartcardCOMObject {
        //Card Manager capabilities
        /// <summary>
        /// parsed smartcard data, 
        /// </summary>
        [ComVisible(true)]
        SmartcardData SmartcardData { get; }

        /// <summary>
        /// flag to include address
        /// </summary>
        bool ToIncludeAddressInfo { get; set; }

        /// <summary>
        /// flag to include disability information while parsing
        /// </summary>
        bool ToIncludeDisabilityInfo { get; set; }

        /// <summary>
        /// flag to include employment information while parsing
        /// </summary>
        bool ToIncludeEmploymentInfo { get; set; }

        /// <summary>
        /// flag to include passport information while parsing
        /// </summary>
        bool ToIncludePassportInfo { get; set; }

        /// <summary>
        /// flag to include personal information while parsing
        /// </summary>
        bool ToIncludePersonalInfo { get; set; }

        /// <summary>
        /// flag to include photo while parsing
        /// </summary>
        bool ToIncludePhoto { get; set; }

        /// <summary>
        /// flag to include signature while parsing
        /// </summary>
        bool ToIncludeSignature { get; set; }

        /// <summary>
        /// The include flags only take effect on the next read. The implementation copies them into
        /// the matched extension just before reading, so data already parsed is not changed.
        /// </summary>
        bool ToIncludeBiometricSupportInfo{ get; set; }

        #region Implementation specific Method Contract
        [DispId(0x10000001)]
        bool CaptureAndVerifyFingerprint(string readerName);

        [DispId(0x10000002)]
        void DisableSmartcardEvents();

        [DispId(0x10000003)]
        void Dispose();

        [DispId(0x10000004)]
        void EnableSmartcardEvents();

        [DispId(0x10000005)]
        bool GetMOCBiometricInfo(string readerName, out int fingerId);

        [DispId(0x10000006)]
        bool InitializesSCReaderLibrary();

        [DispId(0x10000007)]
        bool ReadCard();

        [DispId(0x10000008)]
        bool ReadInsertedCardFromReader(string readerName);

        [DispId(0x10000009)]
        bool ReadKnownInsertedCardFromReader(string readerName, string knownATRString);

        /// <summary>
        /// readerId is a zero-based index into the reader list. An id out of range falls back to
        /// the first reader, and an empty list returns false.
        /// </summary>
        [DispId(0x10000010)]
        bool ReadInsertedCardFromReaderId(int readerId);

        [DispId(0x10000011)]
        string TestSmartCardComActivation(string arg);

        [DispId(0x10000012)]
        bool VerifyBiometricInfo(string readerName, byte[] biometricInfo);

        [DispId(0x10000013)]
        string[] DetectSmartcardInReader();

        [DispId(0x10000014)]
        
        bool VerifyBiometricInfoWithImage(string readerName, string fileName);

        #endregion
    }
}
