using System;
using System.Linq;
using System.Threading;
using GALBENO.SELRODEX.Smartcard.IDCardManager;

namespace CardReaderExample
{
    /// <summary>
    /// Does a COM host's part: creates the card manager, reads the inserted card (in the reader
    /// named, or the first one holding a card) and prints the record as XML. With --events it
    /// prints every card insert and removal until stopped.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            CardManager manager = new CardManager();
            manager.ToIncludeAddressInfo = true;
            manager.ToIncludeEmploymentInfo = true;
            manager.ToIncludePassportInfo = true;
            manager.ToIncludePersonalInfo = true;
            manager.ToIncludePhoto = true;
            manager.ToIncludeSignature = true;
            Console.WriteLine(manager.TestSmartCardComActivation(""));
            if (!manager.InitializesSCReaderLibrary())
            {
                Console.WriteLine("No free smartcard reader.");
                return 1;
            }
            if (args.Contains("--events"))
            {
                manager.OnCardInserted += (reader, atr) => Console.WriteLine("Card inserted: {0}, ATR={1}", reader, atr);
                manager.OnCardRemovedEvent += reader => Console.WriteLine("Card removed: {0}", reader);
                manager.EnableSmartcardEvents();
                Console.WriteLine("Watching the readers; Ctrl+C stops.");
                Thread.Sleep(Timeout.Infinite);
            }
            string readerName = args.FirstOrDefault(a => !a.StartsWith("--"));
            bool read = readerName == null ? manager.ReadCard() : manager.ReadInsertedCardFromReader(readerName);
            if (!read)
            {
                Console.WriteLine("No card read.");
                return 1;
            }
            Console.WriteLine(manager.SmartcardData.SeralizeToXMLString());
            return 0;
        }
    }
}
