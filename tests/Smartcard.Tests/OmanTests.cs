using GALBENO.SELRODEX.Smartcard.IDCardManager;
using Xunit;

namespace Smartcard.Tests
{
    public class OmanTests
    {
        [Fact]
        public void ReadsOmaniCard()
        {
            using (new VirtualCard("omn-omani.json"))
            {
                CardManager manager = new CardManager();
                Assert.True(manager.ReadCard());
                var data = manager.SmartcardData;
                Assert.Equal("OMN", data.CardCountry);
                Assert.Equal("Version 1", data.CardVersion);
                Assert.Equal("12345678", data.IdNumber);
                Assert.Equal("0A1B2C3D4E5F", data.CardSerialNumber);
                Assert.Equal("FATMA SAID AL BALUSHI", data.EnglishFullName);
                Assert.Equal("فاطمة سعيد البلوشي", data.ArabicFullName);
                Assert.Equal("F", data.Gender);
                Assert.Equal("10/03/2024", data.CardIssueDate);
                Assert.Equal("09/03/2029", data.CardexpiryDate);
                Assert.Equal("21/05/1990", data.BirthDate);
                Assert.Equal("OMN", data.NationalityCode);
            }
        }

        [Fact]
        public void OtherNationalityKeepsNoNationalityCode()
        {
            using (new VirtualCard("omn-resident.json", VirtualCard.Reader1))
            {
                CardManager manager = new CardManager();
                Assert.True(manager.ReadInsertedCardFromReader(VirtualCard.Reader1));
                Assert.Equal("M", manager.SmartcardData.Gender);
                Assert.Null(manager.SmartcardData.NationalityCode);
            }
        }

        [Fact]
        public void CardTheLibraryCannotReadAnswersFalse()
        {
            using (new VirtualCard("omn-unreadable.json"))
            {
                Assert.False(new CardManager().ReadCard());
            }
        }
    }
}
