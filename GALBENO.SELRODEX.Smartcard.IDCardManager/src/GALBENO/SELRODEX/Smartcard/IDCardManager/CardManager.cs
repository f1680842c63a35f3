/*
 * Exposes smart card reading to COM clients and routes each read to a plug-in extension chosen by
 * the card's ATR. The constructor loads the extension assemblies from an Extensions folder next to
 * this assembly. It then builds an ATR-to-extension table from the appSettings of this assembly's
 * own config file. A read first finds a card through a PC/SC status query, which stores its ATR in
 * DetectedATR and sets the selected reader. ReadKnownInsertedCardFromReader then picks the
 * extension, copies the include flags onto it and keeps its parsed SmartcardData. That extension
 * stays selected for the biometric calls, and reader insert/remove events are passed on to COM
 * subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Drarenex.SELRODEX.SmartCard;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Extension;
using GALBENO.SELRODEX.Smartcard.IDCardManager.COM;
using GALBENO.SELRODEX.Smartcard.PCSC;
using log4net;
using log4net.Config;

[assembly : CLSCompliant(true)]

namespace GALBENO.SELRODEX.Smartcard.IDCardManager {
    /// <summary>
    /// ClassInterfaceType.None with ComDefaultInterface makes COM clients see ISmartcardCOMObject
    /// as the default interface. ComSourceInterfaces exposes the OnCardInserted and
    /// OnCardRemovedEvent events as COM connection points, matched to ICardEvents methods by name.
    /// </summary>
    [Guid("6068C046-A77D-4667-B5A1-9CF0FC52599F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof (ISmartcardCOMObject))]
    [ProgId("GALBENO.SELRODEX.Smartcard.IDCardManager.CardManager")]
    [ComSourceInterfaces(typeof (ICardEvents))]
    [ComVisible(true)]
    public class CardManager : ISmartcardCOMObject, IObjectSafety {
        /// <summary>
        /// Stays null until InitializesSCReaderLibrary creates it, so the event, shutdown and
        /// reader-listing methods need that call first or they throw NullReferenceException.
        /// </summary>
        public SCReader KOBSCReaderIO;

        private static readonly ILog log = SharedLogger.LogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region Local Variables

        private const string ExtensionFolder = "Extensions";
        /// <summary>
        /// Wildcard file pattern handed to the plug-in loader when it scans the extension folder.
        /// </summary>
        private const string ExtensionType = @"GALBENO.SELRODEX.Smartcard.*.dll";
        private const string ConfigFileName = "GALBENO.SELRODEX.Smartcard.IDCardManager.log4net";
        /// <summary>
        /// Static, so these two flags are shared by every CardManager in the process. Only the
        /// reader event handlers change them, and both stay false until the first event.
        /// </summary>
        private static bool isCardInserted = false;
        private static bool isCardRemoved = false;
        /// <summary>
        /// Reader list filled once by GetAvailableReaders and reused after that, so readers
        /// attached later are not seen by this instance.
        /// </summary>
        private ArrayList availableReaders;

        /// <summary>
        /// Extension picked by the last ReadKnownInsertedCardFromReader. It becomes null when the
        /// ATR matches nothing, and then the biometric methods throw "Extension not selected".
        /// </summary>
        private IExtension currentInsertedCardExtension;
        /// <summary>
        /// Set only when InitializesSCReaderLibrary runs reader selection. Detection methods call
        /// initialization while it is false.
        /// </summary>
        private bool isSmartCardLibraryInitialized;
        // Not safe for untrusted callers or data: a page in a browser may not script the control.
        private ObjectSafetyOptions m_options = 0;
        /// <summary>
        /// One-based index into the reader list, where 0 means no preference (see
        /// SelectSmartCardReader).
        /// </summary>
        private int preferredReaderID;
        /// <summary>
        /// Empty means no reader chosen, and detection then runs SelectSmartCardReader.
        /// </summary>
        private string selectedReaderName = string.Empty;

        /// <summary>
        /// Replaced only after a successful read, so a failed read leaves the previous card's data
        /// in place.
        /// </summary>
        private SmartcardData smartcardData;

        private List<IExtension> supportedExtensionsList;
        /// <summary>
        /// Maps each trimmed ATR string from the config to the extension that listed it first.
        /// </summary>
        private Hashtable supportedExtensionsTable = new Hashtable();
        #endregion

        /// <summary>
        /// Order matters: the plug-ins must be loaded before the table is built, because the table
        /// iterates supportedExtensionsList. Any exception while building the table ends
        /// construction.
        /// </summary>
        public CardManager() {
            log.InfoFormat("Starting Card Manager, Version {0},Location={1}", Assembly.GetExecutingAssembly().GetName().Version, Assembly.GetExecutingAssembly().Location);
            // Resolves to the directory of this assembly's file plus "Extensions".
            string extensionFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ExtensionFolder);
            log.InfoFormat("Extension Folder={0},type={1}",extensionFolder,ExtensionType);
            supportedExtensionsList = Extension.FolderExtensionLoader.GetPlugins<IExtension>(extensionFolder, ExtensionType, true);
            log.InfoFormat("Extension Found={0}",supportedExtensionsList.Count);
            // Must run before constructATRExtensionTable, because getATRSettings reads
            // DllConfigAppSettings, which this call assigns.
            LoadATRConfig();
            constructATRExtensionTable();
        }

        /// <summary>
        /// OpenExeConfiguration with a file path opens that path plus ".config". The ATR settings
        /// therefore come from this assembly's own config file, not the host process's config.
        /// </summary>
        private void LoadATRConfig()
        {
            log.Debug("Load the DLLConfig File");
            Assembly asm = GetType().Assembly;
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(asm.Location);
            log.Debug("Loading the appSettings Section");
            DllConfigAppSettings = (AppSettingsSection)cfg.GetSection("appSettings");
        }

        /// <summary>
        /// Configures log4net from the .log4net file beside this assembly. ConfigureAndWatch also
        /// reloads that configuration when the file changes.
        /// </summary>
        private static void LoadConfig()
        {
            string configFileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ConfigFileName);

            FileInfo fi = new FileInfo(configFileName);

            XmlConfigurator.ConfigureAndWatch(fi);

        }


        #region Card Manager Default Readers Events Driven
        public event CardInsertedEventHandler OnCardInserted;

        public event OnCardRemovedEventHandler OnCardRemovedEvent;
        #endregion

        /// <summary>
        /// Set by the two detection methods from the reported ATR bytes. It is left unchanged when
        /// the reported state has no ATR bytes.
        /// </summary>
        public string DetectedATR { get; set; }

        public bool IsCardInserted {
            get { return isCardInserted; }
        }

        public bool IsCardRemoved {
            get { return isCardRemoved; }
        }

        public string SelectedReaderName
        {
            get { return selectedReaderName; }
            set { selectedReaderName = value; }
        }

        /// <summary>
        /// Exposes the data from the last successful read; null before any read succeeds.
        /// </summary>
        public SmartcardData SmartcardData
        {
            get { return smartcardData; }
        }

        public List<IExtension> SupportedExtensionsList
        {
            get { return supportedExtensionsList; }
            set { supportedExtensionsList = value; }
        }


        public bool ToIncludeAddressInfo { get; set; }

        public bool ToIncludeDisabilityInfo { get; set; }

        public bool ToIncludeEmploymentInfo { get; set; }

        public bool ToIncludePassportInfo { get; set; }

        public bool ToIncludePersonalInfo { get; set; }

        public bool ToIncludePhoto { get; set; }

        public bool ToIncludeSignature { get; set; }
        /// <summary>
        /// Each include flag is copied onto the chosen extension just before it reads the card.
        /// </summary>
        public bool ToIncludeBiometricSupportInfo { get; set; }

        #region ISmartCardCOMObject Members

        /// <summary>
        /// CaptureAndVerifyFingerprint, Dispose, GetMOCBiometricInfo and DetectSmartcardInReader
        /// belong to the COM contract but throw NotSupportedException here.
        /// </summary>
        public bool CaptureAndVerifyFingerprint(string readerName){
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stops the reader events that EnableSmartcardEvents starts; both need KOBSCReaderIO to
        /// have been created.
        /// </summary>
        public void DisableSmartcardEvents()
        {
            KOBSCReaderIO.StopAllReadersEvents();
        }

        public void Dispose()
        {
            throw new NotSupportedException();
        }

        public void EnableSmartcardEvents()
        {
            KOBSCReaderIO.runCardDetection();
        }

        /// <summary>
        /// Not part of the COM interface. It forwards to the extension chosen by the last read and
        /// throws ApplicationException when no extension is selected.
        /// </summary>
        public bool GetBiometricInfo(string readerName, out int fingerId)
        {
            if (currentInsertedCardExtension != null) {
                return currentInsertedCardExtension.GetMOCBiometricInfo(readerName, out fingerId);
            }
            throw new ApplicationException("Extension not selected");
        }

        public bool GetMOCBiometricInfo(string readerName, out int fingerId)
        {
            throw new NotSupportedException();
        }

        public string getSelectedReader()
        {
            return SelectedReaderName;
        }

        /// <summary>
        /// On the first call it gets the reader manager and hooks its insert/remove events; the
        /// null check keeps later calls from subscribing twice. Every call re-establishes a
        /// System-scope context. Reader selection runs only when no reader name is set, so with a
        /// name already set the returned flag keeps its earlier value. ApplicationException is
        /// rethrown unchanged.
        /// </summary>
        public bool InitializesSCReaderLibrary()
        {
            try {
                if(KOBSCReaderIO ==null){
                KOBSCReaderIO = SCReader.GetManager();
                KOBSCReaderIO.OnCardInserted += KOBSCReaderIO_OnCardInserted;
                KOBSCReaderIO.OnCardRemoved += KOBSCReaderIO_OnCardRemoved;
                }
                KOBSCReaderIO.EstablishContext(SCardContextScope.System);
                if (string.IsNullOrEmpty(SelectedReaderName)) {
                    isSmartCardLibraryInitialized = SelectSmartCardReader();
                }
                return isSmartCardLibraryInitialized;
                } 
            catch(ApplicationException){
                throw;
                }
        }

        /// <summary>
        /// Looks up the extension for the given ATR and returns false without touching the card
        /// when none matches. Otherwise it passes the include flags to the extension, reads through
        /// it, and stores its SmartcardData only when the read returns true.
        /// </summary>
        public bool ReadKnownInsertedCardFromReader(string readerName, string knownATRString)
        {
            currentInsertedCardExtension = getSupportingExtension(knownATRString);
            if (currentInsertedCardExtension != null) {
                currentInsertedCardExtension.IncludePhoto = ToIncludePhoto;
                currentInsertedCardExtension.IncludeEmploymentInfo = ToIncludeEmploymentInfo;
                currentInsertedCardExtension.IncludeSigature = ToIncludeSignature;
                currentInsertedCardExtension.IncludeAddress = ToIncludeAddressInfo;
                currentInsertedCardExtension.IncludeImmigrationInfo = ToIncludePassportInfo;
                currentInsertedCardExtension.IncludePersonInfo = ToIncludePersonalInfo;
                currentInsertedCardExtension.ToIncludeBiometricSupportInfo = ToIncludeBiometricSupportInfo;
                bool rv = currentInsertedCardExtension.ReadInsertedCard(readerName, knownATRString);
                if (rv) {
                    smartcardData = currentInsertedCardExtension.SmartcardData;
                }
                return rv;
            }
            return false;
        }


        /// <summary>
        /// Scans every reader, and a hit switches selectedReaderName to the reader holding the
        /// card. The card is then read there with the ATR just detected. The &amp;&amp; skips the
        /// read when no card is found.
        /// </summary>
        public bool ReadCard()
        {
            return detectSmartCardPresenceInAnyReader() && ReadKnownInsertedCardFromReader(selectedReaderName, DetectedATR);
        }

        /// <summary>
        /// Makes the given reader the selected one before checking only that reader for a card. The
        /// selection persists after the call.
        /// </summary>
        public bool ReadInsertedCardFromReader(string readerName)
        {
            SelectedReaderName = readerName;
            return DetectSmartCardPresenceInDefaultReader() && ReadKnownInsertedCardFromReader(selectedReaderName, DetectedATR);
        }

        /// <summary>
        /// An out-of-range or negative id falls back to the first reader. For example, with 3
        /// readers, id 1 reads the second reader and id 5 reads the first. With no readers it
        /// returns false.
        /// </summary>
        public bool ReadInsertedCardFromReaderId(int readerId)
        {
            if (availableReaders == null) {
                availableReaders = GetAvailableReaders();
            }
            string readerName = "";
            if (readerId >= 0 && availableReaders.Count > readerId) {
                readerName = (string) availableReaders[readerId];
            } else if (availableReaders.Count > 0) {
                readerName = (string) availableReaders[0];
            } else {
                return false;
            }
            return ReadInsertedCardFromReader(readerName);
        }

        /// <summary>
        /// Only sets the selected reader name; it does not change preferredReaderID.
        /// </summary>
        public void SetPreferedReader(string readerName)
        {
            SelectedReaderName = readerName;
        }

        /// <summary>
        /// Disconnects with the eject disposition, then logs and rethrows any failure.
        /// </summary>
        public void ShutDownSCManager()
        {
            try {
                KOBSCReaderIO.Disconnect(SCardDisposition.Eject);
            } catch (Exception e) {
                log.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Returns a diagnostic string and ignores arg. When a client has subscribed to
        /// OnCardInserted it reports "Event Subscribed" with the assembly version. Otherwise it
        /// reports the type name with the file and product versions.
        /// </summary>
        [ComVisible(true)]
        public string TestSmartCardComActivation(string arg)
        {
            string DLLFileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            string DLLProductVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;

            if (OnCardInserted != null) {
                return "Event Subscribed," + GetType().AssemblyQualifiedName + ", Version:" + Assembly.GetExecutingAssembly().GetName().Version;
            }
            return GetType().AssemblyQualifiedName + ",\n Version:" + DLLFileVersion + ", Product Version:" + DLLProductVersion;
        }

        public bool VerifyBiometricInfo(string readerName, byte[] fingerprintImage)
        {
            if (currentInsertedCardExtension != null) {
                return currentInsertedCardExtension.VerifyBiometricInfoWithImageArray(readerName, fingerprintImage);
            }
            throw new ApplicationException("Extension not selected");
        }

        /// <summary>
        /// Checks that the file exists, loads all of its bytes and passes them on the same path as
        /// VerifyBiometricInfo. No extension selected still throws ApplicationException.
        /// </summary>
        public bool VerifyBiometricInfoWithImage(string readerName, string fileName)
        {
            if (currentInsertedCardExtension != null) {
                if (!File.Exists(fileName)) {
                    throw new ArgumentException("File does not exist", fileName);
                }
                byte[] fpImage = File.ReadAllBytes(fileName);

                return currentInsertedCardExtension.VerifyBiometricInfoWithImageArray(readerName, fpImage);
            }
            throw new ApplicationException("Extension not selected");
        }

        #endregion

        /// <summary>
        /// For each extension, the appSettings key is its ExtensionName and the value is a
        /// comma-separated ATR list. For example, "X1, X2 ,,X1" adds keys "X1" and "X2". The blank
        /// entry is dropped and the second "X1" is ignored. Extensions with no setting are logged
        /// and skipped.
        /// </summary>
        private void constructATRExtensionTable()
        {
            log.Info("Starting Loading from the Setting File");
            foreach (IExtension extension in supportedExtensionsList) {
                string extName = extension.ExtensionName;
                log.InfoFormat("Loading the ATRS for Ext={0}",extName);
                try {
                    string strATRS = getATRSettings(extName);
                    log.InfoFormat("ATRS with Comma Separated ={0}", strATRS);
                    if (!string.IsNullOrEmpty(strATRS)) {
                        string[] atrs = strATRS.Trim().Split(',');
                        foreach (string listedATR in atrs) {
                            string item = listedATR.Trim();
                            // An ATR already listed keeps the extension it was first listed for.
                            if (!item.Equals("") && !supportedExtensionsTable.ContainsKey(item)) {
                                supportedExtensionsTable.Add(item, extension);
                                log.InfoFormat("ATR={0}, ExtName={1}", item,extension.ExtensionName);
                            }
                        }
                        } else{
                            log.InfoFormat("atrs config item is Null or Empty for ExtName={1}", extension.ExtensionName,extName);
                    }
                } catch (Exception ex) {
                    log.ErrorFormat("Calucalting ATR of ExtName={0} Excption={1}", extName, ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns null when the config has no key for that extension name.
        /// </summary>
        private string getATRSettings(string extName)
        {
            KeyValueConfigurationElement setting = DllConfigAppSettings.Settings[extName];
            return setting == null ? null : setting.Value;
        }


        /// <summary>
        /// Initializes the library and chooses a reader if needed. It then queries only the
        /// selected reader with UNKNOWN as the current state and tests the PRESENT bit of the
        /// returned event state. It returns true when a card is present, even if no ATR bytes came
        /// back.
        /// </summary>
        private bool DetectSmartCardPresenceInDefaultReader()
        {

            if (!isSmartCardLibraryInitialized) {
                InitializesSCReaderLibrary();
            }

            if (string.IsNullOrEmpty(SelectedReaderName)) {
                SelectSmartCardReader();
            }

            SCStateInfo state = new SCStateInfo();
            state.sReaderName = SelectedReaderName;
            state.nCurrentState = SCStates.SCARD_STATE_UNKNOWN;
            KOBSCReaderIO.GetStatusChange(10, ref state);
            if ((state.nEventState & SCStates.SCARD_STATE_PRESENT) == SCStates.SCARD_STATE_PRESENT) {
                if (state.vbATR != null) {
                    DetectedATR = SCUtil.FromByteArray(state.vbATR);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Queries the readers one by one in list order and stops at the first with the PRESENT bit
        /// set. It switches the selection to that reader only when ATR bytes are reported, yet
        /// returns true either way. The earlier SelectSmartCardReader call only provides a starting
        /// selection.
        /// </summary>
        private bool detectSmartCardPresenceInAnyReader()
        {
            log.Debug("Trying to search for smartcard in all available readers");
            if (!isSmartCardLibraryInitialized) {
                InitializesSCReaderLibrary();
            }

            if (string.IsNullOrEmpty(SelectedReaderName)) {
                SelectSmartCardReader();
            }

            ArrayList availableReaders = GetAvailableReaders();

            foreach (string item in availableReaders) {
                SCStateInfo cardStatInfo = new SCStateInfo();
                cardStatInfo.sReaderName = item;
                cardStatInfo.nCurrentState = SCStates.SCARD_STATE_UNKNOWN;
                KOBSCReaderIO.GetStatusChange(10, ref cardStatInfo);
                if ((cardStatInfo.nEventState & SCStates.SCARD_STATE_PRESENT) == SCStates.SCARD_STATE_PRESENT) {
                    if (cardStatInfo.vbATR != null) {
                        DetectedATR = SCUtil.FromByteArray(cardStatInfo.vbATR);
                        selectedReaderName = item;
                        log.DebugFormat("Changing reader to {0}",item);
                        log.DebugFormat("Card detected in {0}, ATR={1}",selectedReaderName, DetectedATR);
                       
                    }
                    return true;
                }
            }
            log.Info("No smartcard detected in readers");
            return false;
        }

        /// <summary>
        /// Returns the cached list when there is one. Otherwise it establishes a context, fills a
        /// new list through ListReaders and caches it.
        /// </summary>
        private ArrayList GetAvailableReaders()
        {
            try {
                if (availableReaders != null) {
                    return availableReaders;
                }
                KOBSCReaderIO.EstablishContext(SCardContextScope.System);
                availableReaders = new ArrayList();
                KOBSCReaderIO.ListReaders(availableReaders);
                return availableReaders;
            } catch (ApplicationException ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Builds one state entry per cached reader in list order, so entry i belongs to reader i,
        /// and queries them all in one GetStatusChange call. With debug logging on, it logs every
        /// SCStates flag for each reader.
        /// </summary>
        private SCStateInfo[] getAvailableReadersStatus(ArrayList availableReadersList)
        {

            int counter = 0;
            SCStateInfo[] stateList = new SCStateInfo[availableReaders.Count];
            foreach (string str in availableReaders) {
                stateList[counter] = new SCStateInfo();
                stateList[counter].sReaderName = str;
                stateList[counter].nCurrentState = SCStates.SCARD_STATE_UNKNOWN;
                counter++;
            }
            KOBSCReaderIO.GetStatusChange(10, stateList);

            if (log.IsDebugEnabled){

            for (int cI = 0; cI < stateList.Length; cI++) {
                log.DebugFormat("Reader {0}", stateList[cI].sReaderName);
                  foreach (string str in Enum.GetNames(typeof(SCStates))) {
                      SCStates rv = (SCStates) Enum.Parse(typeof (SCStates), str);
                      log.DebugFormat(" {0} = {1}", str, (stateList[cI].nEventState & rv) == rv);
                  }
                }
            }


            return stateList;
        }


        /// <summary>
        /// Tries four matches in order: the exact ATR, then its first 6 characters, then any key
        /// that starts with, contains or is a prefix of the ATR. The last step shortens the ATR
        /// prefix from length-1 down to 6 characters.
        /// </summary>
        private IExtension getSupportingExtension(string atr)
        {
            if (string.IsNullOrEmpty(atr)) {
                log.WarnFormat("ATR Null or empty");
                return null;
            }

            string partialATR = atr.Substring(0, 6);
            if (supportedExtensionsTable.Contains(atr)) {
                log.InfoFormat("Complete Matching of ATR, {0}", atr);
                return supportedExtensionsTable[atr] as IExtension;
            }
            if (supportedExtensionsTable.Contains(partialATR)) {
                log.InfoFormat("Partial Matching of ATR, {0}", partialATR);
                return supportedExtensionsTable[partialATR] as IExtension;
            }

            IExtension extension = null;
            // Hashtable key order is not defined, so when several keys qualify, which one wins
            // here is not fixed.
            foreach (string key in supportedExtensionsTable.Keys) {
                if (key.StartsWith(atr) || key.Contains(atr) || atr.StartsWith(key)) {
                    log.InfoFormat("Start or Contains Matching of ATR,Start with, {0} ", atr);
                    extension = supportedExtensionsTable[key] as IExtension;
                    log.InfoFormat("Extension Identified for this card , {0}", extension.ExtensionName);
                    return extension;
                }
            }

            // The loop stops at the longest prefix that matches anything. For example, with keys
            // "ABCDEF01" and "ABCDEF02" and atr "ABCDEF0399", "ABCDEF0" matches both and null is
            // returned. With only "ABCDEF01", that one is returned.
            for (int i = atr.Length - 1; i >= 6; i--) {
                partialATR = atr.Substring(0, i);
                int matchingCount = 0;
                foreach (string key in supportedExtensionsTable.Keys) {
                    if (key.StartsWith(partialATR)) {
                        log.InfoFormat("Partial Matching of ATR,Start with, {0},{1}", atr, partialATR);
                        extension = supportedExtensionsTable[key] as IExtension;
                        matchingCount++;
                    }
                }
                if (matchingCount == 1) {
                    log.InfoFormat("Extension Identified for this card , {0}", extension.ExtensionName);
                    return extension;
                }
                if (matchingCount > 1) {
                    log.WarnFormat("More Than One Extension Identified for this card , {0} ", atr);
                    return null;
                }
            }
            log.WarnFormat("No supported extension found for ATR={0}, Partial ATR={1}",atr,partialATR);
            return null;
        }

        /// <summary>
        /// Updates the shared flags before passing the notification on, so a subscriber that reads
        /// IsCardInserted sees true.
        /// </summary>
        private void KOBSCReaderIO_OnCardInserted(string readerName, string insertedCardATR)
        {
            log.DebugFormat("Card Inserted Reader={0},ATR={1}",readerName,insertedCardATR);
            isCardInserted = true;
            isCardRemoved = false;
            if (OnCardInserted != null) {
                OnCardInserted(readerName,insertedCardATR);
            }
        }

        /// <summary>
        /// Mirror of the insert handler: it clears the inserted flag and sets the removed flag
        /// before raising the event.
        /// </summary>
        private void KOBSCReaderIO_OnCardRemoved(string readerName)
        {
            log.DebugFormat("Card Removed Reader=[{0}]",readerName);
            isCardInserted = false;
            isCardRemoved = true;
            if (OnCardRemovedEvent != null) {
                OnCardRemovedEvent(readerName);
            }

        }
        /// <summary>
        /// Picks the first reader in list order whose state lacks the EXCLUSIVE bit, meaning no
        /// other application holds it exclusively.
        /// </summary>
        private bool SelectFreeReader(SCStateInfo[] availableReadersStatusList)
        {
            foreach (SCStateInfo rs in availableReadersStatusList) {
                if ((rs.nEventState & SCStates.SCARD_STATE_EXCLUSIVE) == SCStates.SCARD_STATE_EXCLUSIVE) {
                    log.InfoFormat("Reader {0} is EXCLUSIVILY blocked by another application. Omitting this reader from reader group", rs.sReaderName);
                    continue;
                }
                SelectedReaderName = rs.sReaderName;
                log.InfoFormat("Selecting Available Reader from List, {0} ", SelectedReaderName);
                return true;
            }
            log.Warn("No reader/s are free in the system");
            return false;
        }
             /// <summary>
        /// Select reader to work on. First tries the preferred reader if one is set.
        /// If not tries first free reader. If no reader are available returns false.
        /// </summary>
        /// <returns>true if reader is found, false if no readers are available</returns>
        private bool SelectSmartCardReader()
        {
            // Clearing the name first means every failure path leaves no reader selected.
            SelectedReaderName = string.Empty;

            // Get available readers
            ArrayList readers = GetAvailableReaders();

            if (readers == null) {
                log.Warn("No PC/SC Compatible readers found Or Error in getting readers");
                return false;
            }

            if (readers.Count == 0) {
                log.Warn("No PC/SC Compatible readers found , Readers Count=" + readers.Count);
                return false;
            }

            // get reader state for all readers
            SCStateInfo[] availableReadersStatusList = null;

            availableReadersStatusList = getAvailableReadersStatus(readers);
            if (availableReadersStatusList == null) {
                log.DebugFormat("No reader is available for this application.");
                SelectedReaderName = string.Empty;
                return false;
            }
            // If reader not set try first free reader
            if (preferredReaderID == 0 || preferredReaderID > readers.Count) {
                if (SelectFreeReader(availableReadersStatusList)) {

                    log.DebugFormat("Reader selected {0}", SelectedReaderName);
                    return true;
                } 
                    log.DebugFormat("No reader is available for this application");
                    SelectedReaderName = string.Empty;
                    return false;
                
            }

            // Converts the one-based preferred ID to an array index.
            SCStateInfo preferredReaderStatusInfo = availableReadersStatusList[preferredReaderID - 1];

            // A preferred reader held exclusively falls back to the first free reader. If none is
            // free, execution drops to the failure return below.
            if ((preferredReaderStatusInfo.nEventState & SCStates.SCARD_STATE_EXCLUSIVE) == SCStates.SCARD_STATE_EXCLUSIVE) {
                log.DebugFormat("Cannot select preferred reader. Its locked by another application. Auto detecting next available readers");
                if (SelectFreeReader(availableReadersStatusList)) {
                    log.DebugFormat("Reader selected {0}", SelectedReaderName);
                    return true;
                }
            }else {
                log.DebugFormat("Preferred reader selected from list {0}", preferredReaderStatusInfo.sReaderName);
                SelectedReaderName = preferredReaderStatusInfo.sReaderName;
                return true;
            }
            log.DebugFormat("No reader is available for this application.");
            SelectedReaderName = string.Empty;
            return false;
          

        }


        #region Undocumented Operations
        public string[] DetectSmartcardInReader()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IObjectSafety Members
        /// <summary>
        /// Get the safety Options supported by the component
        /// </summary>
        /// <param name="iid">Guid object that contains an identifier of interface</param>
        /// <param name="pdwSupportedOptions">pointer to Get information about the safety options supported by the component</param>
        /// <param name="pdwEnabledOptions">pointer to Get the safety options set on the component</param>
        /// <returns></returns>
         public long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            // Both outputs report m_options, so the control advertises no safety options, and the
            // method returns 0 (S_OK).
            pdwSupportedOptions = (int) (m_options);
            pdwEnabledOptions = (int) (m_options);
            return 0;
        }

        /// <summary>
        /// Set the safety Options supported by the component
        /// </summary>
        /// <param name="iid">Guid object that contains an identifier of interface that will be used</param>
        /// <param name="dwOptionSetMask">Specifies the options to change</param>
        /// <param name="dwEnabledOptions">Specifies the states of the options indicated by the bits in dwOptionSetMask. The options can be any combination of the safety options defined in the ObjectSafetyOptions Enumeration</param>
        /// <returns></returns>
         public long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // Enabling an option the control does not support fails with E_FAIL; the control is not
            // safe for untrusted callers or data.
            return (dwOptionSetMask & dwEnabledOptions & ~(int) m_options) != 0 ? unchecked((int) 0x80004005) : 0;
        }
        #endregion


        /// <summary>
        /// Standard sender/arguments handler shape for events that carry
        /// SmartCardOperationEventArgs.
        /// </summary>
        public delegate void SmartCardOperationEventsHandler(object sender, SmartCardOperationEventArgs e);


        /// <summary>
        /// Assigned by LoadATRConfig during construction and read by getATRSettings.
        /// </summary>
        private AppSettingsSection DllConfigAppSettings;
    }

}
