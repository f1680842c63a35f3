/*
 * Identifies the inserted card from its ATR and picks one of five card agents built once in the
 * constructor. It copies the include flags onto that agent, runs its ReadCard, and exposes the
 * agent's SmartcardData. The public ReadInsertedCard overloads resolve a reader name and ATR and
 * meet in readInsertedCard. scReader has to be supplied through ReaderManager before reading, and
 * the V2 structure probe replaces it with the SCReader.GetManager instance. The fingerprint
 * methods act on the agent chosen by the last read, so a read has to come first.
 */
using System;
using GALBENO.SELRODEX.Smartcard.PCSC;
using System.Collections.Generic;
using GALBENO.SELRODEX.Smartcard.DataModel.CardV1;
using GALBENO.SELRODEX.Smartcard.Extension;
using System.Reflection;
using GALBENO.SELRODEX.Smartcard.Data;
using log4net;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using GALBENO.SELRODEX.Smartcard.Drarenex;
using TALVANORLookup = GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;

namespace GALBENO.SELRODEX.Smartcard
{
    public class TALVANORCardManager:GALBENO.SELRODEX.Smartcard.Extension.IExtension,GALBENO.SELRODEX.Smartcard.Extension.ISmartcardReaderInterface
    {
        /// <summary>
        /// Only the names are compared in the shown code; the explicit numbers are not in
        /// declaration order, with BIDCardV2CL as 2 and BIDCardV2New as 3.
        /// </summary>
        private enum CardType
        {
            BIDCardV1 = 0,
            BIDCardV2 = 1,
            BIDCardV2New = 3,
            BIDCardV4 = 4,
            BIDCardV5 = 5,
            BIDCardV5ATRContactLess=6,
            BIDCardV2CL = 2,
            UNKNOWN = -1
        }

        protected PCSC.SCReader scReader;
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //drarenex card ATR 
        private static string[] supportedATRs = new string[]{ BIDCardV1ATR_1,
        BIDCardV1ATR_2,BIDCardV2ATR,BIDCardV2CLATR,BIDCardV2ATR_2,BIDCardV5ATRContactLess,
        BIDCardV4ATR, BIDCardV4ATR_2, BIDCardV5ATR};

        #region Constants
        public const string SELECT_SELRODEX_APPLET = "00A404000DD4990000010101000100000001";
        public const string SELECT_MF = "00a40004023f00";
        public const string SELECT_EF_DIR = "00A40204022F00";
        /// <summary>
        /// Several ATRs begin with others: BIDCardV1ATR_2 with BIDCardV1ATR_1, BIDCardV2ATR_2 with
        /// BIDCardV2ATR, and both BIDCardV4ATR_2 and BIDCardV5ATR with BIDCardV4ATR. The prefix
        /// tests in getInsertedCardType therefore depend on their order.
        /// </summary>
        private const string BIDCardV1ATR_2 = "3B670000A81041001F9";
        private const string BIDCardV1ATR_1 = "3B670000A81041";
        private const string BIDCardV2ATR = "3B7A9600008065A2010101";
        private const string BIDCardV2ATR_2 = "3B7A9600008065A20101013D72D643";
        private const string BIDCardV2CLATR = "3B888001E1F35E1177";

        private const string BIDCardV4ATR = "3B7F96000080318065B085";
        private const string BIDCardV4ATR_2 = "3B7F96000080318065B0850300EF120FFF829";

        private const string BIDCardV5ATR = "3B7F96000080318065B085040011120FFF829";
        private const string BIDCardV5ATRContactLess = "3B88800100883C1F77819500C1";
        #endregion;

        private const string EXTENSION_NAME = "TALVANOR"; //3 letter country code here only 

        /// <summary>
        /// Each agent is created once and reused for every read of its card type.
        /// </summary>
        private CardAgent cardAgentVersion1;
        private CardAgent cardAgentVersion2;
        private CardAgent cardVersion2Point1;
        private CardAgent cardVersion4;
        private CardAgent cardVersion5;

        private const int DEFAULT_READER_ID = 0;

        private SmartcardData smartcardData;

        //Private reference -current card agent with global scope so that other method can use, this is set before we read card
        //using getInsertedCardType method, initially it is meant from capturing biometric fingerprint
        private CardAgent identifiedCardAgent;  

        public TALVANORCardManager()
        {
            
            cardVersion2Point1 = new CardVersion2Point1();
            cardAgentVersion1 = new CardVersion1New();
            cardAgentVersion2 = new CardVersion2();
            cardVersion4 = new CardVersion4();
            cardVersion5 = new CardVersion5();
        }
        
        #region IExtension Members

        public string ExtensionName
        {
            get { return EXTENSION_NAME; }
        }
            
        #endregion

        #region IExtension Members


        public bool IncludeEmploymentInfo
        {
            get;set;
            
        }

        public bool IncludeAddress
        {
            get;set;
        }

        public bool IncludeHealth
        {
            get;set;
           
        }

        public bool IncludeImmigrationInfo
        {
            get;set;
        }

        public bool IncludePersonInfo
        {
            get;set;
           
        }

        public bool IncludePhoto
        {
            get;set;
        }

        public bool IncludeSigature
        {
            get;set;
        }

        public bool IncludeTrafficInfo
        {
            get;set;
        }
        public bool IsSmartcardExtension
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always the empty string; failures show only as false results and log entries.
        /// </summary>
        public string LastError
        {
            get { return ""; }
        }
        public bool ToIncludeBiometricSupportInfo
        {
            get;
            set;
        }
        /// <summary>
        /// Only an object whose runtime type is exactly SCReader is kept; any other type, including
        /// a subclass, is ignored, and a null value throws from GetType.
        /// </summary>
        public object ReaderManager
        {
            set 
            {
                if (value.GetType() == typeof(PCSC.SCReader))
                {
                    this.scReader = value as SCReader;
                }

            }


        }
        
        public SmartcardData SmartcardData
        {
            get { return smartcardData; }
        }
        #endregion

        #region ISmartcardReaderInterface Members

        public string[] SupportedATRs
        {
            get { return supportedATRs; }
        }
        /// <summary>
        /// A null ATR returns false, since no listed string equals null and the prefix test is
        /// guarded.
        /// </summary>
        public bool IsATRSupported(string cardATR)
        {
            // A card's ATR is supported when it is listed, or begins with a listed ATR as
            // getInsertedCardType matches it.
            return System.Array.Exists(supportedATRs, delegate(string s) { return s.Equals(cardATR) || (cardATR != null && cardATR.StartsWith(s)); });
        }

        /// <summary>
        /// Reader id 0 is the first name that ListReaders returns.
        /// </summary>
        public bool ReadInsertedCard()
        {
            return this.ReadInsertedCard(DEFAULT_READER_ID);
        }

        /// <summary>
        /// Establishes a system-scope context on first use, then reads the ATR from the named
        /// reader and passes it on as the known ATR.
        /// </summary>
        public bool ReadInsertedCard(string scReaderName)
        {
            log.DebugFormat("Reading started, Extension Name {0}", EXTENSION_NAME);

            if (!scReader.HasContext)
            {
                scReader.EstablishContext(SCardContextScope.System);
            }
            string insertedCardATR = scReader.GetATR(scReaderName);
            return readInsertedCard(scReaderName, insertedCardATR);
        }

        /// <summary>
        /// Skips the context check and uses the caller's ATR; an empty one falls back to
        /// scReader.GetATR() without a reader name in readInsertedCard.
        /// </summary>
        public bool ReadInsertedCard(string scReaderName, string knownATR)
        {
            return readInsertedCard(scReaderName, knownATR);
        }

        /// <summary>
        /// A negative id, or one at or past the list's count, returns false without touching any
        /// card; with two readers, ids 0 and 1 are valid.
        /// </summary>
        public bool ReadInsertedCard(int scReaderId)
        {
            if (!scReader.HasContext)
            {
                scReader.EstablishContext(SCardContextScope.System);
            }

            List<string> readerNameList = new List<string>();
            scReader.ListReaders(readerNameList);
            if (scReaderId >= 0 && readerNameList.Count > scReaderId)
            {
                string readerName = readerNameList[scReaderId];
                return this.ReadInsertedCard(readerName);
            }
            return false;
        }
        /// <summary>
        /// Tests run in order and the first match wins, and most of them accept an ATR that only
        /// begins with a known value. BIDCardV5ATR begins with BIDCardV4ATR, so the V5 test has to
        /// come before the V4 tests or V5 cards would be read as V4. Only the V2 branch talks to
        /// the card, through the structure probe.
        /// </summary>
        private CardType getInsertedCardType(string scReaderName, string knownATR)
        {
            if (string.IsNullOrEmpty(knownATR))
            {
                knownATR = scReader.GetATR();
            }
            if (knownATR.Equals(BIDCardV1ATR_1) || knownATR.Equals(BIDCardV1ATR_2) || knownATR.StartsWith(BIDCardV1ATR_1))
            {
                return CardType.BIDCardV1;
            }
            else if (knownATR.Equals(BIDCardV2ATR) || knownATR.StartsWith(BIDCardV2ATR) ||
               knownATR.StartsWith(BIDCardV2CLATR))
            {
                // This branch also takes any ATR beginning with BIDCardV2CLATR, so an exact
                // BIDCardV2CLATR is classified here as V2 or V2New rather than by the BIDCardV2CL
                // test below.
                if (checkBIDCardV2NewCardStruct(scReaderName))
                {
                    return CardType.BIDCardV2New;
                }
                return CardType.BIDCardV2;
            }
            else if (knownATR.Equals(BIDCardV2CLATR))
            {
                return CardType.BIDCardV2CL;
            }
            else if (knownATR.Equals(BIDCardV5ATRContactLess))
            {
                return CardType.BIDCardV5ATRContactLess;
            }
            else if (knownATR.Equals(BIDCardV5ATR) || knownATR.StartsWith(BIDCardV5ATR))
            {
                return CardType.BIDCardV5;
            }
            #region LookupV4OrV5
            else if (knownATR.Equals(BIDCardV4ATR) || knownATR.StartsWith(BIDCardV4ATR))
            {
                return CardType.BIDCardV4;
            }
            else if (knownATR.Equals(BIDCardV4ATR_2) || knownATR.StartsWith(BIDCardV4ATR_2))
            {
                return CardType.BIDCardV4;
            }
            #endregion
            else 
            {
                return CardType.UNKNOWN;
            }
        }

        /// <summary>
        /// Connects in shared mode accepting T=0 or T=1 and opens a transaction only on a fresh
        /// connection; when already connected it returns true without starting another.
        /// </summary>
        protected bool connectToscReader(string scReaderName)
        {
            log.DebugFormat("Connecting to {0}", scReaderName);
            if (scReader.IsConnected == false)
            {
                if (!scReader.Connect(scReaderName, SCardAccessMode.Shared, SCardProtocolIdentifiers.T0OrT1))
                {
                    return false;
                }
                else
                {
                    scReader.BeginTransaction();
                    return true;
                }
                
            }
            return true;
        }

        /// <summary>
        /// Probes a V2-family card to decide between the two V2 layouts. The connection is released
        /// with Leave in the finally, including on the early false return after TransmitV2. A
        /// failed connect returns before the try.
        /// </summary>
        private bool checkBIDCardV2NewCardStruct(string scReaderName)
        {
            bool isNewCardV2Struct=false;
            // scReader is replaced here by the SCReader.GetManager instance, which every later
            // call on this manager then uses.
            scReader = SCReader.GetManager();
            
            if (!scReader.IsConnected)
            {  
                if (!connectToscReader(scReaderName))
                {
                    log.WarnFormat("Card not connected");
                    return false;
                }
            }
            byte[] response;
                try
                {
                  

                    // Failures of the first two commands do not stop the probe; the result is
                    // decided by the reply to the third.
                    if (scReader.Transmit(SCUtil.ToByteArray(SELECT_SELRODEX_APPLET), out response) != 0)
                    {
                        isNewCardV2Struct = false;
                    }

                    if (scReader.Transmit(SCUtil.ToByteArray(SELECT_MF), out response) != 0)
                    {
                        isNewCardV2Struct = false;
                    }
                    

                    if (scReader.TransmitV2(SCUtil.ToByteArray(SELECT_EF_DIR), (uint)SCUtil.ToByteArray(SELECT_EF_DIR).Length, out response) != 0)
                    {
                        return false;
                    }

                    // With this status pair, 335 bytes are read and their text form is searched
                    // for either of two marker strings, and either one means the newer layout. A
                    // 90 00 reply also means the newer layout, and any other reply leaves the
                    // result false. A reply shorter than two bytes throws IndexOutOfRangeException
                    // after the finally disconnects.
                    if (response[0] == 0x61 && response[1] == 0x15) //SW1-SW2 
                    {
                        byte[] fileContent = scReader.readBinaryData(0, 335);

                        log.DebugFormat("EF-DIR={0}", SCUtil.FromByteArray(fileContent));

                        if (SCUtil.FromByteArray(fileContent).IndexOf("3F0001019F08020311") >= 0)
                        {
                            log.Info("Card structure identified as V2.1");
                            isNewCardV2Struct = true;
                        }
                        else if (SCUtil.FromByteArray(fileContent).IndexOf("3F0001019F0803030101") >= 0) //for apps 
                        {
                            log.Info("Card structure identified as V2.1 <<New");
                            isNewCardV2Struct = true;
                        }
                        else
                        {
                            log.Info("Card structure identified as V2");
                            isNewCardV2Struct = false;
                        }
                    }
                    else if ((response[0]==0x90) && ( response[1]==0x00))
                    {
                        log.Info("New Card V2 Struct detected");
                        isNewCardV2Struct = true;
                    }
                }
                finally
                {
                    if(scReader.IsConnected)
                        scReader.Disconnect(SCardDisposition.Leave);
                   
                }



           
            return isNewCardV2Struct;
        }


        /// <summary>
        /// BIDCardV2 and BIDCardV2CL share one agent, as do the two V5 types; each call does one
        /// ATR lookup and, for V2 ATRs, one card probe.
        /// </summary>
        private CardAgent getIdentifiedCardAgent(string scReaderName, string atr)
        {
            CardType cardType = getInsertedCardType(scReaderName, atr);

            switch (cardType)
            {
                case CardType.BIDCardV1 :
                    
                    return  cardAgentVersion1;
                case CardType.BIDCardV2:
                case CardType.BIDCardV2CL:
                

                     return cardAgentVersion2;
                case CardType.BIDCardV2New:

                     return cardVersion2Point1;
                case CardType.BIDCardV4:
                    return cardVersion4;
                case CardType.BIDCardV5:
                    return cardVersion5;
                case CardType.BIDCardV5ATRContactLess:
                    return cardVersion5;
            }
            // UNKNOWN yields null, and readInsertedCard then answers false.
            return null;
        }

        /// <summary>
        /// The include flags are copied onto the agent on every read, so changes between reads take
        /// effect on the next one, and biometric support info is always switched off. SmartcardData
        /// is taken from the agent even when ReadCard returns false, so it may hold a partial
        /// result.
        /// </summary>
        private bool readInsertedCard(string scReaderName, string knownATRString)
        {
            string insertedCardATR=string.Empty;
            if (string.IsNullOrEmpty(knownATRString))
            {
                insertedCardATR = scReader.GetATR();
            }
            else
            {
                insertedCardATR = knownATRString;
            }
           
             identifiedCardAgent = getIdentifiedCardAgent(scReaderName, insertedCardATR);
             if (identifiedCardAgent == null)
             {
                 return false;
             }
             identifiedCardAgent.IsIncludePersonInfo = IncludePersonInfo;
             identifiedCardAgent.IsIncludePhoto = IncludePhoto;
             identifiedCardAgent.IsIncludeSigature = IncludeSigature;
             identifiedCardAgent.IsIncludeAddress = IncludeAddress;
             identifiedCardAgent.IsIncludeEmploymentInfo = IncludeEmploymentInfo;
             identifiedCardAgent.IsIncludeImmigrationInfo = IncludeImmigrationInfo;
             identifiedCardAgent.IsIncludeHealth = IncludeHealth;
             identifiedCardAgent.IsIncludeBiometricSupportInfo = false;//moc scenario 

            bool cardRead = identifiedCardAgent.ReadCard(scReaderName);
            this.smartcardData = identifiedCardAgent.smartcardData;
            return cardRead;
        }
        

        #endregion
        #region ISmartcardReaderInterface Members


        /// <summary>
        /// These three pass straight to the agent from the most recent readInsertedCard that found
        /// a card type; before any such read identifiedCardAgent is null.
        /// </summary>
        public bool GetMOCBiometricInfo(string readerName, out int fingerId)
        {
            return identifiedCardAgent.GetBiometricInfo(readerName, out fingerId);
        }

        public bool VerifyBiometricInfoWithImageArray(string readerName, byte[] fingerprintImage)
        {
            return identifiedCardAgent.PerformMOC(readerName, fingerprintImage);
        }
        public bool CaptureAndVerifyFingerprint(string readerName)
        {
            return identifiedCardAgent.performPreciseCaptureAndVerificationMOC(readerName);
        }
        #endregion
    }
}
