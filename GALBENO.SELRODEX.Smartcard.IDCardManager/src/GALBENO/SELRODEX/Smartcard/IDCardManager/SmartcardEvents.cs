/*
 * Event arguments pairing a reader name with a card ATR string; both can be changed after
 * construction.
 */
using System;

namespace GALBENO.SELRODEX.Smartcard.IDCardManager
{
    public class SmartcardEvents : EventArgs
    {
        public string readerName { get; set; }

        public string atr { get; set; }

        public SmartcardEvents(string readerName, string atr)
        {
            this.readerName = readerName;
            this.atr = atr;
        }
    }
}
