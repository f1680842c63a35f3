/*
 * Declares the dispatch interface through which COM clients reach a SmartcardData object: the card
 * fields as read/write properties, two base64 views, and the calls that derive nationality codes,
 * serialize to XML or JSON and look up a text extra by key. Because it is IDispatch-only,
 * late-bound clients call members by name, and members marked ComVisible(false) are left out of
 * what they can call.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;
using Newtonsoft.Json;
using GALBENO.SELRODEX.Smartcard.Data.Lookup;
using System.Runtime.InteropServices;

namespace GALBENO.SELRODEX.Smartcard
{
    /// <summary>
    /// Fixed interface identity for COM; SmartcardData names this type as its default interface, so
    /// its GUID and member set are what COM clients bind to.
    /// </summary>
    [Guid("70CCCA4D-E3FC-4A63-863D-9CD96C067531")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
	public interface ISmartcardData
    {
        String AddressArabic {get;set;}
        String AddressEnglish {get;set;}
        String ArabicFirstName {get;set;}
        String ArabicFullName {get;set;}
        String ArabicLastName {get;set;}
        String ArabicMiddleName2 {get;set;}
        String ArabicMiddleName3 {get;set;}
        String ArabicMiddleName4 {get;set;}
        String ArabicMiddleName5 {get;set;}
        String BirthDate {get;set;}
        String CardCountry {get;set;}
        String CardexpiryDate {get;set;}
        String CardIssueDate {get;set;}
        String CardSerialNumber {get;set;}
        String CardVersion {get;set;}
        String EmploymentFlag {get;set;}
        String EmploymentId {get;set;}
        String EmploymentNameArabic {get;set;}
        String EmploymentNameEnglish {get;set;}
        String EnglishFirstName {get;set;}
        String EnglishFullName {get;set;}
        String EnglishLastName {get;set;}
        String EnglishMiddleName2 {get;set;}
        String EnglishMiddleName3 {get;set;}
        String EnglishMiddleName4 {get;set;}
        String EnglishMiddleName5 {get;set;}
        Int32 FingerprintCode {get;set;}
        String Gender {get;set;}
        /// <summary>
        /// Hidden from COM along with the two dictionaries below, so COM clients reach text extras
        /// through getDataItemByKey and PrintAllMiscellaneousTextFields instead.
        /// </summary>
        [ComVisible(false)]
        Hashtable GetMiscellaneousTextData();
		String IacoNationalityCode { get; set; }
        String IdNumber { get; set; }

        Boolean IsMatchOnCardAvailiable { get; set; }
        [ComVisible(false)]
        SerializableDictionary<String, byte[]> MiscellaneousBinaryData { get; set; }
        [ComVisible(false)]
        SerializableDictionary<String, String> MiscellaneousTextData { get; set; }
        String NationalityCode { get; set; }
        String IsoNationalityCode { get; set; }
        String OccupationArabic { get; set; }
        String OccupationEnglish {get;set;}
        String PassportExpiryDate {get;set;}
        String PassportIssueDate {get;set;}
        String PassportNumber {get;set;}
        String PassportType {get;set;}
        byte[] Photo { get; set; }
        /// <summary>
        /// Get-only here and in SmartcardData; set Photo to change it.
        /// </summary>
        String PhotoB64Encoded { get; }
        String PrintAllMiscellaneousTextFields();

        /// <summary>
        /// The caller supplies and owns the XmlWriter; the output omits the default xsi and xsd
        /// namespace declarations.
        /// </summary>
        void SeralizeObject(XmlWriter writer);

        /// <summary>
        /// Call after CardCountry and NationalityCode are set; it overwrites IsoNationalityCode and
        /// IacoNationalityCode.
        /// </summary>
        void finalize();
        String SeralizeToXMLString();
        string SeralizeToJSONString();
        /// <summary>
        /// A missing key returns the text Data Not Found., and a key stored with a null value
        /// returns null.
        /// </summary>
        string getDataItemByKey(string key);
        byte[] Signature { get; set; }
        String SignB64Encoded { get; }
        String SponserId { get; set; }
        String SponserNameArabic { get; set; }
        String SponserNameEnglish { get; set; }

        /// <summary>
        /// ResidentPermitNo, ResidentPermitIssuanceDate, ResidentPermitExpiryDate and
        /// ErrorDescription exist on SmartcardData but are not declared here, so COM clients cannot
        /// reach them; these two properties are separate from them.
        /// </summary>
        string ResidencyPermitExpiryDate { get; set; }
        string ResidencyPermitNumber { get; set; }
        string FlatNo { get; set; }
        string BuildingNo { get; set; }
        string AlphaEn { get; set; }
        string AlphaArabic { get; set; }
        string RoadNo { get; set; }

        string RoadNameEnglish { get; set; }
         string RoadNameArabic { get; set; }
        string BlockNo { get; set; }
        string BlockNameEnglish { get; set; }
        string BlockNameArabic { get; set; }
        string GovernorateNo { get; set; }
         string LaborForce { get; set; }
         string docNumber { get; set; }
        string issuingAuthority { get; set; }
        string disabilityMainCode { get; set; }
        string disabilityCode { get; set; }
        string nationalityArabicLabel { get; set; }
        string nationalityEnglishLabel { get; set; }
        string noFingerReason1 { get; set; }
        String noFingerReason2 { get; set; }
        string EmployerName { get; set; }
        string EmployerCPR { get; set; }
        string EmployerNameArabic { get; set; }
        string EmployerFlag { get; set; }
        string SponserFlag { get; set; }
        string PassportSequenceNumber { get; set; }
        string VisaNumber { get; set; }
        string VisaExpiryData { get; set; }
        string VisaType { get; set; }
        string TypeOfResidence { get; set; }
    }
}
