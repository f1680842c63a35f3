using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Drarenex.Lookup;
using Xunit;

namespace Smartcard.Tests
{
    public class LookupTests
    {
        [Fact]
        public void CountryLookupGivesNamesCodesAndFlag()
        {
            object[] country = LookupManager.CountryNameAndIACOCode("048");
            Assert.Equal("Bahrain", country[0]);
            Assert.Equal("البحرين", country[1]);
            Assert.Equal("BHR", country[2]);
            Assert.Equal("BH", country[3]);
            Assert.Equal("BHR", country[4]);
            Assert.NotEmpty((byte[])country[5]);
            Assert.Null(LookupManager.CountryNameAndIACOCode("999"));
        }

        [Fact]
        public void GovernorateLabourForceAndLabelLookups()
        {
            Assert.Equal(new[] { "Capital Governorate", "محافظة العاصمة" }, LookupManager.GetGovernorateName("305"));
            Assert.Null(LookupManager.GetGovernorateName("1"));
            Assert.Equal(new[] { "Student", "طالب" }, LookupManager.LFPName("03"));
            Assert.Null(LookupManager.LFPName("99"));
            Assert.Equal("ID Number", LookupManager.SCDisplayLabel("IdNumber")[0]);
            Assert.Null(LookupManager.SCDisplayLabel("NoSuchElement")[0]);
        }

        [Fact]
        public void FlagBitmapLoads()
        {
            Assert.Equal(16, Country_flags_mini.Alpha2_bh.Width);
        }

        [Fact]
        public void FinalizeSetsIsoAndIacoNationalityCodes()
        {
            var data = new SmartcardData { CardCountry = "TALVANOR", NationalityCode = "356" };
            data.finalize();
            Assert.Equal("IN", data.IsoNationalityCode);
            Assert.Equal("IND", data.IacoNationalityCode);
            data = new SmartcardData { CardCountry = "KSA", NationalityCode = "356" };
            data.finalize();
            Assert.Null(data.IsoNationalityCode);
        }
    }
}
