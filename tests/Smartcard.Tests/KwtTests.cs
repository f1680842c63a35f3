using System;
using System.Drawing;
using System.IO;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using Xunit;

namespace Smartcard.Tests
{
    public class KwtTests
    {
        [Fact]
        public void ReadsCardWithPhotoDecodedFromJpeg2000()
        {
            using (new VirtualCard("kwt.json"))
            {
                CardManager manager = new CardManager { ToIncludePhoto = true };
                Assert.True(manager.ReadCard());
                var data = manager.SmartcardData;
                Assert.Equal("KWT", data.CardCountry);
                Assert.Equal("287031501234", data.IdNumber);
                Assert.Equal("KHALED NASSER ABDULLAH ALSABAH", data.EnglishFullName);
                Assert.Equal("خالد ناصر عبدالله الصباح", data.ArabicFullName);
                Assert.Equal("M", data.Gender);
                Assert.Equal("15/03/1987", data.BirthDate);
                Assert.Equal("10/01/2022", data.CardIssueDate);
                Assert.Equal("09/01/2027", data.CardexpiryDate);
                Assert.Equal("KWT", data.NationalityCode);
                Assert.Equal("12", data.MiscellaneousTextData["BlockNo"]);
                using (Image photo = Image.FromStream(new MemoryStream(data.Photo)))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, photo.RawFormat.Guid);
                    Assert.Equal(new Size(48, 64), photo.Size);
                }
            }
        }

        [Fact]
        public void GemCardGivesCardClassAndSerials()
        {
            using (new VirtualCard("kwt.json"))
            {
                KW.MIVAVEL.KuwaitIDCard.GemCard card = new KW.MIVAVEL.KuwaitIDCard.GemCard();
                Assert.True(card.ReadCard());
                Assert.Equal("Citizen Card", card.CardClass);
                Assert.Equal("1122334455", card.CardSerial);
                Assert.Equal("0102030405060708", card.ChipSerial);
            }
        }

        [Fact]
        public void UnknownAtrIsNoKuwaitCard()
        {
            using (new VirtualCard(PcscTests.SampleCard, VirtualCard.Reader1))
            {
                InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => new KW.MIVAVEL.KuwaitIDCard.GemCard().ReadCard(VirtualCard.Reader1, false));
                Assert.Equal("No valid Kuwait CivilID detected.", error.Message);
            }
        }
    }
}
