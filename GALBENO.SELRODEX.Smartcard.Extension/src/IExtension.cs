using GALBENO.SELRODEX.Smartcard.Data;

namespace GALBENO.SELRODEX.Smartcard.Extension
{
    /// <summary>
    /// Every extension found by the folder loader is expected to implement this contract.
    /// </summary>
    public interface IExtension: ISmartcardReaderInterface
    {
        /// <summary>
        /// Returns true, if this extension supports smartcard, and properly implements the ISmartcardReaderInterface.
        /// </summary>
        bool IsSmartcardExtension { get; }

        /// <summary>
        /// A string indicating a short name/description about the smartcard extension.
        /// </summary>
        string ExtensionName { get; }

     }
}
