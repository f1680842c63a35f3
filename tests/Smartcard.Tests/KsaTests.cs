using System;
using System.IO;
using GALBENO.SELRODEX.Smartcard.GCC.KSA;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using Xunit;

namespace Smartcard.Tests
{
    public class KsaTests
    {
        [Fact]
        public void ReadsCitizenCardWithPhoto()
        {
            using (new VirtualCard("ksa-citizen.json"))
            {
                CardManager manager = new CardManager { ToIncludePhoto = true };
                Assert.True(manager.ReadCard());
                var data = manager.SmartcardData;
                Assert.Equal("KSA", data.CardCountry);
                Assert.Equal("KSA", data.NationalityCode);
                Assert.Equal("ABDULLAH FAHAD AL OTAIBI", data.EnglishFullName);
                Assert.Equal("عبدالله فهد العتيبي", data.ArabicFullName);
                Assert.Equal("M", data.Gender);
                Assert.Equal("03/11/1988", data.BirthDate);
                Assert.Equal("14/02/2029", data.CardexpiryDate);
                Assert.Equal(File.ReadAllBytes(VirtualCard.CardFile("photo.jpg")), data.Photo);
            }
        }

        [Fact]
        public void ResidentCardGivesResidentName()
        {
            using (new VirtualCard("ksa-resident.json", VirtualCard.Reader1))
            {
                CardManager manager = new CardManager();
                Assert.True(manager.ReadInsertedCardFromReader(VirtualCard.Reader1));
                Assert.Equal("MARIA SANTOS REYES", manager.SmartcardData.EnglishFullName);
                Assert.Equal("F", manager.SmartcardData.Gender);
                Assert.Null(manager.SmartcardData.Photo);
            }
        }

        [Fact]
        public void CardTheLibraryCannotReadAnswersFalse()
        {
            using (new VirtualCard("ksa-unreadable.json"))
            {
                Assert.False(new CardManager().ReadCard());
            }
        }

        [Fact]
        public void ConvertsHijriDates()
        {
            Assert.Equal("06/05/2019", HijiriToGregroianConverter.ConvertHijriToGregroian("02/09/1440", "dd/MM/yyyy"));
            Assert.Equal("2019-05-06", HijiriToGregroianConverter.ConvertHijriToGregroian(1440, 9, 2, "yyyy-MM-dd"));
            Assert.Throws<ArgumentOutOfRangeException>(() => HijiriToGregroianConverter.ConvertHijriToGregroian("02/09/14", "dd/MM/yyyy"));
        }
    }
}
