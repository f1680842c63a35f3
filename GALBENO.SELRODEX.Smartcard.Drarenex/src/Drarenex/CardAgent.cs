using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Extension;
using System;
using System.Collections;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;
using System.Reflection;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.MatchOnCards;

namespace GALBENO.SELRODEX.Smartcard.Drarenex
{
    /// <summary>
    /// Interface Exposes the public methods for accessing the Card operations.
    /// The public methods has different overloading options like Specifying the data to be read from card or MOC
    /// functionality.
    /// </summary>
    public abstract class CardAgent
    {
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region ATR Definition of all the cards
        /// <summary>
        /// Reader ATRs are matched as hex strings, either exactly or by prefix.
        /// </summary>
        private const string BIDCardV1ATR = "3B670000A81041";
        private const string BIDCardV2ATR = "3B7A9600008065A2010101";
        private const string BIDCardV2ATR_2 = "3B7A9600008065A20101013D72D643";
        private const string BIDCardV4ATR = "3B7F96000080318065B085";
        private const string BIDCardV2CLATR = "3B888001E1F35E1177";
        private const string BIDCardV5ATR = "3B7F96000080318065B085040011120FFF829";
        #endregion

        /// <summary>
        /// Values index the array returned by getLowAndHighBytes: LowBits is 0 and HighBits is 1.
        /// </summary>
        protected enum BitsID
        {

            LowBits,
            HighBits
        }
        private enum CardType
        {
            BIDCardV1 = 0,
            BIDCardV2 = 1,
            BIDCardV4 = 4,
            BIDCardV5 = 5,
            UNKNOWN = -1
        }
        //File Data Position definition
        protected const int MAX_LENGTH = 255;

        //shared smartcard response Processor
        protected SCResponseProcessor SmartCardResponseData { get; set; }

        //smartcard reader
        protected SCReader scReader;

        //smartcard reader name list
        protected ArrayList scReaderList;

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CardAgent()
        {

            //default constructor definition
            scReader = SCReader.GetManager();
        }

        /// <summary>
        /// Read the smartcard for the given card-reader 
        /// </summary>
        /// <param name="scReaderName"></param>
        /// <returns></returns>
        public abstract bool ReadCard(string scReaderName);
        #endregion

        #region Properties
        /// <summary>
        /// If SET Employment information will be included else not.
        /// </summary>
        public bool IsIncludeEmploymentInfo { get; set; }
        /// <summary>
        /// If Set Address information will be included else not.
        /// </summary>
        public bool IsIncludeAddress { get; set; }
        /// <summary>
        /// If Set Health information will be included else not.
        /// </summary>
        public bool IsIncludeHealth { get; set; }
        /// <summary>
        /// If Set immigration information will be included else not.
        /// </summary>
        public bool IsIncludeImmigrationInfo { get; set; }
        /// <summary>
        /// If Set Personal information will be included else not.
        /// </summary>
        public bool IsIncludePersonInfo { get; set; }
        /// <summary>
        /// If Set Photo will be included else not.
        /// </summary>
        public bool IsIncludePhoto { get; set; }
        /// <summary>
        /// If Set Signature will be included else not.
        /// </summary>
        public bool IsIncludeSigature { get; set; }
        /// <summary>
        /// If Set Traffic information will be included else not.
        /// </summary>
        public bool IsIncludeTrafficInfo { get; set; }
        /// <summary>
        /// If Set Biometric SupportInfo will be included else not.
        /// </summary>
        public bool IsIncludeBiometricSupportInfo { get; set; }


        #endregion


        public SmartcardData smartcardData { get; set; }

        #region Public Methods
        public virtual bool GetBiometricInfo(string readerName, out int fingerId)
        {
            return new PreciseFingerprintCaptureForm(readerName).getBioMOCTemplate(readerName, out fingerId);
        }

        public virtual bool PerformMOC(string readerName, byte[] fingerprintImage)
        {
            return new PreciseFingerprintCaptureForm(readerName).PerformMOCWithImage(readerName, fingerprintImage);
        }

        /// <summary>
        /// Establishes communication between Card and SmartCard Reader
        /// </summary>
        /// <param name="scReaderName"></param>
        /// <returns></returns>
        protected bool connectToscReader(string scReaderName)
        {
            // When already connected this returns at once and no new transaction is begun.
            log.DebugFormat("Connecting to {0}", scReaderName);
            if (scReader.IsConnected) { return true; }
            // Shared mode lets other applications use the reader too; either T=0 or T=1 is
            // accepted.
            if (scReader.Connect(scReaderName, SCardAccessMode.Shared, SCardProtocolIdentifiers.T0 | SCardProtocolIdentifiers.T1))
            {
                scReader.BeginTransaction();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calculates low and high byte from given offsetpos
        /// </summary>
        /// <param name="OffsetPos">Integer (2 byte) Position.</param>
        /// <returns>Byte array{low byte,high byte}</returns>
        protected byte[] getLowAndHighBytes(int OffsetPos)
        {
            byte[] temp = BitConverter.GetBytes(OffsetPos);
            return new Byte[2] { temp[0], temp[1] };
        }


        /// <summary>
        /// automatically travel all the properties (dynamically) and display in output with the format PropertyName - PropertyValue
        /// </summary>
        protected void getAddlPropertiesUsingReflection(object obj)
        {
            var properties = obj.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo prop in properties)
            {
                // Virtual getters are excluded so the file-structure properties are not reported
                // as card data.
                if (prop.GetGetMethod().IsVirtual) continue;
                Object pvalue = prop.GetValue(obj, new object[] { });
                if (!smartcardData.MiscellaneousTextData.ContainsKey(prop.Name))
                {
                    // A getter returning null throws here through GetType.
                    if (typeof(string).Equals(pvalue.GetType()))
                    {
                        pvalue = (pvalue as string).TrimEnd('\x00');
                    }
                    smartcardData.MiscellaneousTextData.Add(prop.Name, pvalue as String);
                }
            }
        }
        /// <summary>
        /// Method to return the card type inserted into the card-reader
        /// </summary>
        /// <returns></returns>
        private CardType GetInsertedCardType(string knownATR)
        {
            if (String.IsNullOrEmpty(knownATR)) { knownATR = scReader.GetATR(); }
            if (knownATR.Equals(BIDCardV1ATR) || knownATR.StartsWith(BIDCardV1ATR)) { return CardType.BIDCardV1; }
            // The contact and contactless version 2 ATRs map to the same card type.
            if (knownATR.Equals(BIDCardV2ATR) || knownATR.Equals(BIDCardV2CLATR) || knownATR.StartsWith(BIDCardV2ATR) || knownATR.StartsWith(BIDCardV2CLATR)) { return CardType.BIDCardV2; }
            // The version 5 ATR begins with the version 4 one, so it is tested first.
            if (knownATR.Equals(BIDCardV5ATR) || knownATR.StartsWith(BIDCardV5ATR)) { return CardType.BIDCardV5; }
            if (knownATR.Equals(BIDCardV4ATR) || knownATR.StartsWith(BIDCardV4ATR)) { return CardType.BIDCardV4; }
            return CardType.UNKNOWN;
        }
        #endregion
        #region MOC Related Functionality

        public virtual bool performPreciseCaptureAndVerificationMOC(string readerName)
        {
            using (PreciseFingerprintCaptureForm form = new PreciseFingerprintCaptureForm(readerName))
            {
                form.ShowDialog();
                return form.MOCResult;
            }
        }
        #endregion
    }
}
