using System.Text;
using GALBENO.SELRODEX.Smartcard;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using GALBENO.SELRODEX.Smartcard.PCSC;
using Xunit;

namespace Smartcard.Tests
{
    public class TalvanorTests
    {
        internal static CardManager Manager(bool includeAll)
        {
            CardManager manager = new CardManager();
            manager.ToIncludeAddressInfo = includeAll;
            manager.ToIncludeEmploymentInfo = includeAll;
            manager.ToIncludePassportInfo = includeAll;
            manager.ToIncludePhoto = includeAll;
            manager.ToIncludeSignature = includeAll;
            return manager;
        }

        private static void AssertHolder(SmartcardData data)
        {
            Assert.Equal("TALVANOR", data.CardCountry);
            Assert.Equal("4D20191205070831", data.CardSerialNumber);
            Assert.Equal("850712345", data.IdNumber);
            Assert.Equal("SALMAN ALI AHMED HASSAN", data.EnglishFullName);
            Assert.Equal("سلمان علي أحمد حسن", data.ArabicFullName.Trim());
            Assert.Equal("M", data.Gender);
            Assert.Equal("12/07/1985", data.BirthDate);
            Assert.Equal("15/01/2025", data.CardIssueDate);
            Assert.Equal("15/01/2030", data.CardexpiryDate);
        }

        private static void AssertExtras(SmartcardData data)
        {
            Assert.Equal("356", data.NationalityCode);
            Assert.Equal("India", data.getDataItemByKey("EnglishCountryName"));
            Assert.StartsWith("Z1234567", data.PassportNumber);
            Assert.Equal("01/03/2030", data.PassportExpiryDate);
            Assert.Contains("Block #:305", data.AddressEnglish);
            Assert.Equal("Capital Governorate", data.getDataItemByKey("GovernorateNameEnglish"));
            Assert.Equal("GULF TRADING CO", data.EmploymentNameEnglish);
            Assert.Equal("Employed", data.getDataItemByKey("LfpNameEnglish"));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { data.Photo[0], data.Photo[1] });
            Assert.Equal(0x89, data.Signature[0]);
        }

        [Fact]
        public void ReadsV21CardWithAllParts()
        {
            using (new VirtualCard("talvanor-v2.1.json"))
            {
                CardManager manager = Manager(true);
                Assert.True(manager.ReadCard());
                AssertHolder(manager.SmartcardData);
                AssertExtras(manager.SmartcardData);
            }
        }

        [Fact]
        public void ReadsV2CardFromNamedReader()
        {
            using (new VirtualCard("talvanor-v2.json", VirtualCard.Reader1))
            {
                CardManager manager = Manager(true);
                Assert.True(manager.ReadInsertedCardFromReader(VirtualCard.Reader1));
                AssertHolder(manager.SmartcardData);
                AssertExtras(manager.SmartcardData);
            }
        }

        [Theory]
        [InlineData("talvanor-v4.json")]
        [InlineData("talvanor-v5.json")]
        public void ReadsV4AndV5Cards(string cardFile)
        {
            using (new VirtualCard(cardFile))
            {
                CardManager manager = Manager(true);
                Assert.True(manager.ReadCard());
                AssertHolder(manager.SmartcardData);
                Assert.Equal("356", manager.SmartcardData.NationalityCode);
                Assert.Equal("GULF TRADING CO", manager.SmartcardData.EmploymentNameEnglish);
                Assert.Equal(0xFF, manager.SmartcardData.Photo[0]);
            }
        }

        [Fact]
        public void ReadsV1CardWithItsProprietaryRead()
        {
            using (new VirtualCard("talvanor-v1.json"))
            {
                CardManager manager = Manager(true);
                Assert.True(manager.ReadCard());
                SmartcardData data = manager.SmartcardData;
                Assert.Equal("TALVANOR", data.CardCountry);
                Assert.Equal("4D201912050708", data.CardSerialNumber);
                Assert.Equal("650712345", data.IdNumber);
                Assert.Equal("SALMAN ALI AHMED HASSAN", data.EnglishFullName);
                Assert.Equal("سلمان علي أحمد حسن", data.ArabicFullName);
                Assert.Equal("12/07/1985", data.BirthDate);
                Assert.Equal("15/01/2030", data.CardexpiryDate);
                Assert.Equal("356", data.NationalityCode);
                Assert.Equal("305", data.getDataItemByKey("BlockNo"));
                Assert.Equal("", data.getDataItemByKey("BloodGroup"));
                Assert.Equal(0xFF, data.Photo[0]);
                Assert.Equal(0x89, data.Signature[0]);
            }
        }

        [Fact]
        public void V1CardThatRefusesItsReadsIsNotRead()
        {
            using (new VirtualCard("talvanor-v1-unreadable.json"))
            {
                Assert.False(Manager(true).ReadCard());
                Assert.False(SCReader.GetManager().IsConnected);
            }
        }

        [Fact]
        public void ExtensionKnowsEveryCardGenerationAndAnswersFalseForOthers()
        {
            TALVANORCardManager extension = new TALVANORCardManager();
            Assert.True(extension.IsATRSupported("3B7F96000080318065B0850300EF120FFF829000"));
            Assert.True(extension.IsATRSupported("3B7F96000080318065B085040011120FFF829000"));
            Assert.False(extension.IsATRSupported("3B8F8001804F0CA0000003060300030000000068"));
            using (new VirtualCard(PcscTests.SampleCard))
            {
                extension.ReaderManager = SCReader.GetManager();
                Assert.False(extension.ReadInsertedCard(VirtualCard.Reader0));
            }
        }

        [Fact]
        public void IssuingAuthorityLosesItsPadding()
        {
            var cpr2 = new GALBENO.SELRODEX.Smartcard.DataModel.CardV2Point1.CPR2();
            byte[] file = new byte[36];
            Encoding.UTF8.GetBytes("20300115" + "20250115" + "CPR").CopyTo(file, 0);
            cpr2.parseBytes(file);
            Assert.Equal("CPR", cpr2.IssuingAuthority);
        }

        [Fact]
        public void FlagsClearLeaveOptionalPartsUnread()
        {
            using (new VirtualCard("talvanor-v2.1.json"))
            {
                CardManager manager = Manager(false);
                Assert.True(manager.ReadCard());
                AssertHolder(manager.SmartcardData);
                Assert.Null(manager.SmartcardData.Photo);
                Assert.Null(manager.SmartcardData.AddressEnglish);
                Assert.Null(manager.SmartcardData.PassportNumber);
                Assert.Null(manager.SmartcardData.EmploymentNameEnglish);
            }
        }

        [Fact]
        public void ExtensionReadsByReaderNameAndId()
        {
            using (new VirtualCard("talvanor-v2.1.json"))
            {
                TALVANORCardManager extension = new TALVANORCardManager();
                extension.ReaderManager = SCReader.GetManager();
                Assert.True(extension.ReadInsertedCard(VirtualCard.Reader0));
                Assert.Equal("850712345", extension.SmartcardData.IdNumber);
                Assert.True(extension.ReadInsertedCard(0));
                Assert.False(extension.ReadInsertedCard(7));
            }
        }
    }
}
