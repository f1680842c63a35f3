/*
 * Declares parameterless delegate types for card-removed and card-inserted notifications.
 */
using GemCardExLib;

namespace GemCard
{
    #region Delegates
    public delegate void CardRemovedEventHandler();
    public delegate void CardInsertedEventHandler();
    #endregion
}
