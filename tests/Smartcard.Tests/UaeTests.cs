using System;
using System.IO;
using GALBENO.SELRODEX.Smartcard.GCC.UAE;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using Xunit;

namespace Smartcard.Tests
{
    public class UaeTests
    {
        [Fact]
        public void ReadsCardWithPhoto()
        {
            using (new VirtualCard("uae.json"))
            {
                CardManager manager = new CardManager { ToIncludePhoto = true };
                Assert.True(manager.ReadCard());
                var data = manager.SmartcardData;
                Assert.Equal("UAE", data.CardCountry);
                Assert.Equal("784198712345671", data.IdNumber);
                Assert.Equal("RAVI KUMAR NAIR", data.EnglishFullName);
                Assert.Equal("رافي كومار ناير", data.ArabicFullName);
                Assert.Equal("M", data.Gender);
                Assert.Equal("02/09/2023", data.CardIssueDate);
                Assert.Equal("15/04/1987", data.BirthDate);
                Assert.Equal("01/09/2028", data.CardexpiryDate);
                Assert.Equal("IND", data.NationalityCode);
                Assert.Equal("SOFTWARE ENGINEER", data.OccupationEnglish);
                Assert.Equal("EMIRATES TECH LLC", data.SponserNameEnglish);
                Assert.Equal("12345", data.SponserId);
                Assert.Equal(File.ReadAllBytes(VirtualCard.CardFile("photo.jpg")), data.Photo);
            }
        }

        [Fact]
        public void NoReaderNameReadsFirstReader()
        {
            using (new VirtualCard("uae.json"))
            {
                UAECardManager extension = new UAECardManager();
                Assert.True(extension.IsATRSupported("3B7A9500008065A2014001"));
                Assert.True(extension.ReadInsertedCard());
                Assert.Equal("784198712345671", extension.SmartcardData.IdNumber);
                Assert.Null(extension.SmartcardData.Photo);
            }
        }

        [Fact]
        public void ReaderWithNoCardEndsInMiddlewareException()
        {
            ApplicationException error = Assert.Throws<ApplicationException>(() => new UAECardManager().ReadInsertedCard(VirtualCard.Reader1));
            Assert.Equal("UAE MiddlewareException", error.Message);
        }
    }
}
