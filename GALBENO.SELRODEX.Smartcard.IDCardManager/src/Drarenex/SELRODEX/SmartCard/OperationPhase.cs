/*
 * Lists the numbered phases that a smart card read can report, from the start of reading, through
 * the manager, the reader connection, the card's ATR, a plugin and its agent, to data processing
 * and completion.
 */
using System.Threading;

using GALBENO.SELRODEX.Smartcard.Extension;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.Data;
using log4net;
using log4net.Config;
using GALBENO.SELRODEX.Smartcard.SharedLogger;

using System.Resources;
using Timer = System.Threading.Timer;


namespace Drarenex.SELRODEX.SmartCard
{
    /// <summary>
    /// The process phase of the reading card.
    /// </summary>
    public enum OperationPhase
    {
        /// <summary>
        /// Nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Every member has an explicit value, so each number stays fixed even if members are
        /// reordered; the values run from 1 to 22 without gaps, in declaration order.
        /// </summary>
        SmartCardReadingInitated = 1,
        SmartCardManagerInitalizatinStarted = 2,
        SmartCardManagerInitalizatinCompleted = 3,
        ConnectingToSelectedReaderStarted = 4,
        ConnectingToSelectedReaderCompleted = 5,
        DetectingATROfInsertedCardCompleted = 6,
        SearchingPluginForDetectedCard = 7,
        FoundPluginForDetectedCard = 8,
        LoadingPlugin = 9,
        PluginAgentLoaded = 10,
        PluginAgentMapLoadingStarted = 11,
        PluginAgentMapLoadingCompleted = 12,
        PluginAgentReadingStarted = 13,
        /// <summary>
        /// Phases 14 and 15 are the only members that refer to a SAM server.
        /// </summary>
        CommunicatingWithSAMServer = 14,
        CommunicationEndedWithSAMServer = 15,
        PluginAgentReadingCompleted = 16,
        PluginAgentDataExtractionStrated = 17,
        PluginAgentDataExtractionCompleted = 18,
        PluginReleased = 19,
        SmartCardDataProcessingStarted = 20,
        SmartCardDataProcessingCompleted = 21,
        /// <summary>
        /// At 22, this is the highest value in the enum.
        /// </summary>
        SmartCardReadingCompleted = 22
    }
}
