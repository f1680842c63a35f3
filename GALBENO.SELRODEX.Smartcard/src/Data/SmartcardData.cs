/*
 * Holds the fields read from an identity smartcard as plain properties, plus two key-based bags
 * for text and binary extras, and exposes them to COM clients through ISmartcardData. After the
 * fields are filled, finalize derives the ISO and IACO nationality codes from CardCountry and
 * NationalityCode. CleanupStringVariables strips characters that XML cannot hold from every
 * non-null writable string property. The object can then be written as XML, with or without
 * default namespace declarations, or as JSON. Single text extras are fetched by key through
 * getDataItemByKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using log4net;
using Newtonsoft.Json;

using GALBENO.SELRODEX.Smartcard.SharedLogger;
using GALBENO.SELRODEX.Smartcard.Data.Lookup;

namespace GALBENO.SELRODEX.Smartcard.Data
{
    /// <summary>
    /// The fixed GUID and ComDefaultInterface give COM clients a stable class identity and bind
    /// them to ISmartcardData, so changing either changes what registered clients see.
    /// </summary>
    [Guid("3BE38B20-FEAA-42BF-9BA4-601F3DE8ADC4")]
    [ComVisible(true), ComDefaultInterface(typeof(ISmartcardData))]
    [Serializable()]
	public class SmartcardData : System.ICloneable,ISmartcardData
    {

        /// <summary>
        /// One logger for the class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Backing fields for Photo and Signature; the base64 properties read them directly.
        /// </summary>
        private	byte[] photo;
        private	byte[] signature;
        private	XmlWriterSettings xws = new XmlWriterSettings();

        /// <summary>
        /// Both extra-data dictionaries start empty, so GetMiscellaneousTextData,
        /// PrintAllMiscellaneousTextFields and getDataItemByKey work on a fresh object without a
        /// null check.
        /// </summary>
        public SmartcardData()
        {
			MiscellaneousTextData = new SerializableDictionary<string, string>();
			MiscellaneousBinaryData = new SerializableDictionary<string, byte[]>();
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the Photo and Signature arrays and both
        /// dictionaries with the original, so editing their contents through one shows through the
        /// other, while replacing a string property on one leaves the other alone.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        public string AddressArabic { get; set; }
        public string AddressEnglish { get; set; }
        public string ArabicFirstName { get; set; }
        public string ArabicFullName { get; set; }
        public string ArabicLastName { get; set; }
        public string ArabicMiddleName2 { get; set; }
        public string ArabicMiddleName3 { get; set; }
        public string ArabicMiddleName4 { get; set; }
        public string ArabicMiddleName5 { get; set; }
        public string BirthDate { get; set; }
        public string CardCountry { get; set; }
        public string CardexpiryDate { get; set; }
        public string CardIssueDate { get; set; }
        public string CardSerialNumber { get; set; }
        public string CardVersion { get; set; }
        public string EmploymentFlag { get; set; }
        public string EmploymentId { get; set; }
        public string EmploymentNameArabic { get; set; }
        public string EmploymentNameEnglish { get; set; }
        public string EnglishFirstName { get; set; }
        public string EnglishFullName { get; set; }
        public string EnglishLastName { get; set; }
        public string EnglishMiddleName2 { get; set; }
        public string EnglishMiddleName3 { get; set; }
        public string EnglishMiddleName4 { get; set; }
        public string EnglishMiddleName5 { get; set; }
        public int FingerprintCode { get; set; }
        public string Gender { get; set; }
        public string IacoNationalityCode { get; set; }
        public string IsoNationalityCode { get; set; }
        public string IdNumber { get; set; }

       

        public bool IsMatchOnCardAvailiable { get; set; }

        /// <summary>
        /// Hidden from COM; the binary extras reach XML through SerializableDictionary, which
        /// writes each byte array as base64.
        /// </summary>
        [ComVisible(false)]
        public SerializableDictionary<string, byte[]> MiscellaneousBinaryData { get; set; }
        [ComVisible(false)]
        public SerializableDictionary<string, string> MiscellaneousTextData { get; set; }
        /// <summary>
        /// Hidden from COM; returns a Hashtable filled from the text extras at the moment of the
        /// call, so later edits to either side are not shared.
        /// </summary>
        [ComVisible(false)]
        public Hashtable GetMiscellaneousTextData()
        {
            return new Hashtable(MiscellaneousTextData);
        }
        [ComVisible(true)]
        public String PrintAllMiscellaneousTextFields()
        {
            // One line per text extra; the EN and AR slots are always empty, and a null value
            // prints as [null], so key X holding null gives ID-[X], EN=[],AR=[],Value=[[null]].
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, string> keyValuePair in this.MiscellaneousTextData)
            {
                sb.AppendFormat("ID-[{0}], EN=[{1}],AR=[{2}],Value=[{3}]\n", keyValuePair.Key, string.Empty, string.Empty, keyValuePair.Value==null? "[null]":keyValuePair.Value.ToString());
            }
            return sb.ToString();
        }

        public String NationalityCode { get; set; }
        public String OccupationArabic { get; set; }
        public String OccupationEnglish { get; set; }
        public String PassportExpiryDate { get; set; }
        public String PassportIssueDate { get; set; }
        public String PassportNumber { get; set; }
        public String PassportType { get; set; }
        public String ResidentPermitNo { get; set; }
        public String ResidentPermitIssuanceDate { get; set; }
        public String ResidentPermitExpiryDate { get; set; }
        public byte[] Photo { get { return this.photo; } set { this.photo = value; } }
        /// <summary>
        /// Returns an empty string rather than null when no photo is set; bytes 01 02 03 give AQID.
        /// Being get-only, it is left out by XmlSerializer but written by Json.NET.
        /// </summary>
        public string PhotoB64Encoded { get { if (this.photo == null) return ""; else return Convert.ToBase64String(this.photo); } }
        public byte[] Signature { get { return this.signature; } set { this.signature = value; } }
        /// <summary>
        /// Same rule as PhotoB64Encoded, applied to Signature.
        /// </summary>
        public string SignB64Encoded { get { if (this.signature == null) return ""; else return Convert.ToBase64String(this.signature); } }
        public string SponserId { get; set; }
        public string SponserNameArabic { get; set; }
        public string SponserNameEnglish { get; set; }
		
		/// <summary>
		/// Mapping the empty prefix to the empty namespace stops XmlSerializer from writing the
		/// default xsi and xsd namespace declarations on the root; the caller owns the writer and
		/// its settings.
		/// </summary>
		public void SeralizeObject(XmlWriter writer)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer serializer = new XmlSerializer(GetType());
            serializer.Serialize(writer, this, ns);
        }




		
        /// <summary>
        /// Overwrites IsoNationalityCode and IacoNationalityCode with lookups keyed on CardCountry
        /// and NationalityCode, so those two must be set first, and any earlier values of the codes
        /// are lost.
        /// </summary>
        public void finalize()
        {
            this.fixIsoNationalityCode();
            this.fixIacoNationalityCode();
        }




        private void fixIacoNationalityCode()
        {
            this.IacoNationalityCode = DataLookupManager.ReadCountryIacoCode(this.CardCountry, this.NationalityCode);
        }

        private void fixIsoNationalityCode()
        {
            this.IsoNationalityCode = DataLookupManager.ReadCountryIsoCode(this.CardCountry, this.NationalityCode);
        }

        [ComVisible(true)]
        public String SeralizeToXMLString()
        {
            using (StringWriter textWriter = new StringWriter())
            {
                // Unlike SeralizeObject, this keeps the default namespace declarations, and
                // writing to a StringWriter makes the XML declaration name UTF-16 as the encoding.
                XmlSerializer serializer = new XmlSerializer(GetType());
                serializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }
        [ComVisible(true)]
        public string getDataItemByKey(string key)
        {

            log.InfoFormat("key {0} has been requested ",key);
            string ret = string.Empty;
            // When the key is missing, TryGetValue sets ret to null, so the initial empty string
            // is never what gets returned.
            if (this.MiscellaneousTextData.TryGetValue(key,out ret))
            {
                // A key stored with a null value returns null.
                return ret;
            }

            log.Info("Data Not Found");
            // A missing key yields this literal text, not null or an empty string.
            return "Data Not Found.";
        }
        [ComVisible(true)]
        public string SeralizeToJSONString()
        {
            log.Info("SeralizeToJSONString start");
            // Json.NET writes every public property: the raw byte arrays as base64 strings next to
            // the base64 views, and both dictionaries as JSON objects.
            var ret= JsonConvert.SerializeObject(this);
            // The whole JSON, photo and signature included, goes to the debug log.
            log.DebugFormat("return JSON {0}::", ret);
            return ret;
        }

        /// <summary>
        /// Walks all public properties by reflection and touches only those whose current value is
        /// a string, so nulls, byte arrays, the dictionaries, FingerprintCode and the flag pass
        /// through unchanged.
        /// </summary>
        internal void CleanupStringVariables()
        {
            Type t = this.GetType();
            
            PropertyInfo[] infos = t.GetProperties();
            foreach (PropertyInfo info in infos)
            {

                Object value = info.GetValue(this, null);

                if (value != null
                    && value.GetType().Equals(typeof(String)))
                {
                    log.DebugFormat("Item=[{0}],Value=[{1}]", info.Name, value);

                    var fixedData = CleanInvalidXmlChars(value.ToString());
                    // Get-only strings such as PhotoB64Encoded are cleaned and logged but cannot
                    // be written back, so they are skipped here.
                    if (info.CanWrite)
                    {
                        info.SetValue(this, fixedData, null);
                    }
                }
            }
        }

        /// <summary>
        /// Example: the text A, B, U+0001, C comes back as ABC, since U+0001 is below #x20 and is
        /// not tab, line feed or carriage return.
        /// </summary>
        public static string CleanInvalidXmlChars(string text)
        {
            // From xml spec valid chars: 
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF. 
            // Every character outside the ranges listed above is removed; surrogate pairs stand
            // for the characters from #x10000.
            string re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
            // An empty replacement deletes each match; text with no matches comes back unchanged,
            // and a null text throws.
            return Regex.Replace(text, re, string.Empty);
        }
        /// <summary>
        /// Not declared on ISmartcardData, so COM clients binding through that interface cannot
        /// reach it; the same holds for the three ResidentPermit properties above.
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Separate storage from the similarly named ResidentPermit properties; nothing here copies
        /// one set to the other.
        /// </summary>
        public string ResidencyPermitExpiryDate { get; set; }
        public string ResidencyPermitNumber { get; set; }

        public string FlatNo { get; set; }
        public string BuildingNo { get; set; }
        public string AlphaEn { get; set; }
        public string AlphaArabic { get; set; }
        public string RoadNo { get; set; }
        public string RoadNameEnglish { get; set; }
        public string RoadNameArabic { get; set; }
        public string BlockNo { get; set; }
        public string BlockNameEnglish { get; set; }
        public string BlockNameArabic { get; set; }
        public string GovernorateNo { get; set; }
        public string LaborForce { get; set; }
        public string docNumber { get; set; }
        public string issuingAuthority { get; set; }
        public string disabilityMainCode { get; set; }
        public string disabilityCode { get; set; }
        public string nationalityArabicLabel { get; set; }
        public string nationalityEnglishLabel { get; set; }
        public String noFingerReason1 { get; set; }
        public String noFingerReason2 { get; set; }
        public string EmployerName { get; set; }
        public string EmployerCPR { get; set; }
        public string EmployerNameArabic { get; set; }
        public string EmployerFlag { get; set; }
        public string SponserFlag { get; set; }
        public string PassportSequenceNumber { get; set; }
        public string VisaNumber { get; set; }
        public string VisaExpiryData { get; set; }
        public string VisaType { get; set; }
        public string TypeOfResidence { get; set; }

    }
}
