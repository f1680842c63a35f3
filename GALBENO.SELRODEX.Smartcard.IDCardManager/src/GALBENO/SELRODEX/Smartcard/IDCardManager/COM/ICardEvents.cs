/*
 * Defines the dispatch interface that COM clients implement to receive card-inserted and
 * card-removed notifications. It also defines the .NET delegates with the same signatures, so a
 * class's events can be raised to those COM sinks.
 */
using System.Runtime.InteropServices;

namespace GALBENO.SELRODEX.Smartcard.IDCardManager.COM {
    #region interface definitions

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true)]
    [Guid("9E1B9200-B3C2-4EAF-8BD0-9946F8748448")]
    public interface ICardEvents {
        [DispId(100794369)]
        void OnCardInserted(string readerName, string insertedCardATR);

        [DispId(100794370)]
        void OnCardRemovedEvent(string readerName);
    }

    [ComVisible(false)]
    public delegate void CardInsertedEventHandler(string readerName, string insertedCardATR);

    [ComVisible(false)]
    public delegate void OnCardRemovedEventHandler(string readerName);

    #endregion  
}
