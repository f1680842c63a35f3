using System.IO;
using GALBENO.SELRODEX.Smartcard.Data;
using Xunit;

namespace Smartcard.Tests
{
    public class SmartcardDataTests
    {
        private static SmartcardData Sample()
        {
            var data = new SmartcardData { CardCountry = "OMN", IdNumber = "12345678", EnglishFullName = "Test Holder" };
            data.Photo = new byte[] { 1, 2, 3 };
            data.MiscellaneousTextData.Add("BlockNo", "305");
            return data;
        }

        [Fact]
        public void XmlExportHoldsFieldsAndDictionary()
        {
            string xml = Sample().SeralizeToXMLString();
            Assert.Contains("<IdNumber>12345678</IdNumber>", xml);
            Assert.Contains("<EnglishFullName>Test Holder</EnglishFullName>", xml);
            Assert.Contains("305", xml);
            Assert.Contains("BlockNo", xml);
            Assert.Contains("<Photo>AQID</Photo>", xml);
        }

        [Fact]
        public void JsonExportHoldsFieldsAndBase64Photo()
        {
            string json = Sample().SeralizeToJSONString();
            Assert.Contains("\"IdNumber\":\"12345678\"", json);
            Assert.Contains("\"PhotoB64Encoded\":\"AQID\"", json);
            Assert.Contains("\"BlockNo\":\"305\"", json);
        }

        [Fact]
        public void DataItemByKeyFindsKeyOrAnswersNotFound()
        {
            var data = Sample();
            Assert.Equal("305", data.getDataItemByKey("BlockNo"));
            Assert.Equal("Data Not Found.", data.getDataItemByKey("NoSuchKey"));
        }
    }
}
