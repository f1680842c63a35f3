using System.IO;
using System.Xml.Serialization;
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
        public void XmlExportReadsBack()
        {
            var data = Sample();
            data.MiscellaneousTextData.Add("FlatNo", null);
            data.MiscellaneousBinaryData.Add("Flag", new byte[] { 4, 5 });
            var back = (SmartcardData)new XmlSerializer(typeof(SmartcardData)).Deserialize(new StringReader(data.SeralizeToXMLString()));
            Assert.Equal("12345678", back.IdNumber);
            Assert.Equal("305", back.MiscellaneousTextData["BlockNo"]);
            Assert.Null(back.MiscellaneousTextData["FlatNo"]);
            Assert.Equal(new byte[] { 4, 5 }, back.MiscellaneousBinaryData["Flag"]);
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
            data.MiscellaneousTextData.Add("FlatNo", null);
            Assert.Equal("305", data.getDataItemByKey("BlockNo"));
            Assert.Null(data.getDataItemByKey("FlatNo"));
            Assert.Equal("Data Not Found.", data.getDataItemByKey("NoSuchKey"));
        }
    }
}
