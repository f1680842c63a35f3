using System;
using System.Threading;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using GALBENO.SELRODEX.Smartcard.IDCardManager.COM;
using Xunit;

namespace Smartcard.Tests
{
    public class CardManagerTests
    {
        [Fact]
        public void ComActivationAnswersTypeAndVersion()
        {
            string answer = new CardManager().TestSmartCardComActivation("");
            Assert.StartsWith("GALBENO.SELRODEX.Smartcard.IDCardManager.CardManager, GALBENO.SELRODEX.Smartcard.IDCardManager", answer);
            Assert.Contains("Version:1.0.0.0", answer);
        }

        [Fact]
        public void ControlRefusesToBeSafeForScripting()
        {
            IObjectSafety safety = new CardManager();
            Guid iid = typeof(ISmartcardCOMObject).GUID;
            int supported, enabled;
            safety.GetInterfaceSafetyOptions(ref iid, out supported, out enabled);
            Assert.Equal(0, enabled);
            int untrusted = (int) (ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER | ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA);
            Assert.NotEqual(0L, safety.SetInterfaceSafetyOptions(ref iid, untrusted, untrusted));
            Assert.Equal(0L, safety.SetInterfaceSafetyOptions(ref iid, untrusted, 0));
        }

        [Fact]
        public void InitialisingSelectsTheFreeVirtualReader()
        {
            CardManager manager = new CardManager();
            Assert.True(manager.InitializesSCReaderLibrary());
            Assert.Equal(VirtualCard.Reader0, manager.getSelectedReader());
        }

        [Fact]
        public void InsertAndRemovalEventsCarryReaderAndAtr()
        {
            CardManager manager = new CardManager();
            manager.InitializesSCReaderLibrary();
            string inserted = null, removed = null;
            var insertedSignal = new ManualResetEventSlim();
            var removedSignal = new ManualResetEventSlim();
            manager.OnCardInserted += (reader, atr) => { inserted = reader + "|" + atr; insertedSignal.Set(); };
            manager.OnCardRemovedEvent += reader => { removed = reader; removedSignal.Set(); };
            manager.EnableSmartcardEvents();
            try
            {
                Thread.Sleep(500);
                using (new VirtualCard(PcscTests.SampleCard, VirtualCard.Reader1))
                {
                    Assert.True(insertedSignal.Wait(10000));
                    Assert.Equal(VirtualCard.Reader1 + "|3B8F8001804F0CA0000003060300030000000068", inserted);
                    Assert.True(manager.IsCardInserted);
                    Assert.False(manager.IsCardRemoved);
                }
                Assert.True(removedSignal.Wait(10000));
                Assert.Equal(VirtualCard.Reader1, removed);
                Assert.True(manager.IsCardRemoved);
                Assert.False(manager.IsCardInserted);
            }
            finally
            {
                manager.DisableSmartcardEvents();
            }
        }

        [Fact]
        public void ReadCardAnswersFalseWithoutCardOrForUnknownAtr()
        {
            CardManager manager = new CardManager();
            Assert.False(manager.ReadCard());
            using (new VirtualCard(PcscTests.SampleCard))
            {
                Assert.False(manager.ReadCard());
                Assert.Null(manager.SmartcardData);
            }
        }
    }
}
