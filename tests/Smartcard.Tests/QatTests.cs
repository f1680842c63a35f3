using System;
using System.IO;
using GALBENO.SELRODEX.Smartcard.GCC.QAT;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using QR_GCC_IDCFW;
using Xunit;

namespace Smartcard.Tests
{
    public class QatTests
    {
        [Fact]
        public void ReadsCardWithPortrait()
        {
            using (new VirtualCard("qat.json"))
            {
                CardManager manager = new CardManager { ToIncludePhoto = true };
                Assert.True(manager.ReadCard());
                var data = manager.SmartcardData;
                Assert.Equal("QAT", data.CardCountry);
                Assert.Equal("28763400123", data.IdNumber);
                Assert.Equal("MARYAM AHMED AL KUWARI", data.EnglishFullName);
                Assert.Equal("مريم أحمد الكواري", data.ArabicFullName);
                Assert.Equal("F", data.Gender);
                Assert.Equal("14/11/1987", data.BirthDate);
                Assert.Equal("05/03/2030", data.CardexpiryDate);
                Assert.Equal("QAT", data.NationalityCode);
                Assert.Equal(File.ReadAllBytes(VirtualCard.CardFile("photo.jpg")), data.Photo);
            }
        }

        [Fact]
        public void NoReaderNameConnectsToTheReaderWithTheCard()
        {
            using (new VirtualCard("qat.json", VirtualCard.Reader1))
            {
                QR_GCC_IDC card = new QR_GCC_IDC();
                Assert.True(card.QRAuthenticateandConnect(null));
                BgrphData data = card.QRReadBgrphData();
                card.QRDisconnect();
                Assert.Equal("28763400123", data.QID_En);
                Assert.Equal("QA0012345678", data.CSN);
                Assert.Equal("DOHA", data.PlaceOfBirth_En);
            }
        }

        [Fact]
        public void ReaderWithNoCardEndsInReadError()
        {
            ApplicationException error = Assert.Throws<ApplicationException>(() => new QATCardManager().ReadInsertedCard(VirtualCard.Reader1));
            Assert.Equal("Error In Reading Inserted Qatar Card", error.Message);
        }
    }
}
