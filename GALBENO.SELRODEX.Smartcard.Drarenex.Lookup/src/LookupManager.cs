/*
 * Resolves codes into display names by looking them up in XML tables embedded in this assembly.
 * Each public lookup loads its table through loadXMLFromResources on first use, keeps it in a
 * static field and reuses it on later calls. It then selects the matching element with an XPath
 * query, quoting the code through ToXPathLiteral. Matches yield English and Arabic names; the
 * country lookup also adds codes and flag bytes from flagBytes. A miss returns null, except in
 * SCDisplayLabel, which returns an array of nulls.
 */
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System;
using System.IO;
using System.Reflection;

namespace GALBENO.SELRODEX.Smartcard.Drarenex.Lookup
{
    /// <summary>
    /// Class that holds all lookup names
    /// </summary>
    public static class LookupManager
    {
        private static readonly ILog log = SharedLogger.LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string COUNTRIES_TABLE_XML = "CountiresNamesList.xml";
        private const string SCDISPLAY_TABLE_XML = "SCDisplayLabels.xml";
        //xmls names
        private const string GOV_TABLE_XML = "Governorate.xml";

        private const string LABOUR_FORCE_TABLE_XML = "LabourForceParticipation.xml";

        /// <summary>
        /// Prefix for manifest resource names, e.g. "Governorate.xml" becomes
        /// "GALBENO.SELRODEX.Smartcard.Drarenex.Lookup.Xmls.Governorate.xml".
        /// </summary>
        private const string resourceLocation = "GALBENO.SELRODEX.Smartcard.Drarenex.Lookup.Xmls.";

        /// <summary>
        /// Cached tables stay null until first use, and a failed load leaves them null, so the next
        /// call tries to load again.
        /// </summary>
        private static System.Xml.XmlDocument countriesXmlDoc;
        private static System.Xml.XmlDocument governorateXmlDoc;

        private static System.Xml.XmlDocument lfpXmlDoc;
        private static System.Xml.XmlDocument scDisplayLabels;

        private static System.Xml.XmlDocument loadXMLFromResources(string resourceName)
        {
            string fullResourceName = LookupManager.resourceLocation + resourceName;

            System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(fullResourceName);

            // A missing resource gives null, which every caller treats the same as "no match".
            if (resourceStream == null)
            {
                // Error
                log.Error("Cannot load Governorate Stream from assembly " + fullResourceName);
                return null;
            }

            System.Xml.XmlDocument resourceDoc = new System.Xml.XmlDocument();

            // With XmlResolver set to null, references to external resources in the document are
            // not fetched.
            using (System.Xml.XmlReader resourceReader = new System.Xml.XmlTextReader(resourceStream) { XmlResolver = null })
            {
                resourceDoc.Load(resourceReader);
                return resourceDoc;
            }
        }

        /// <summary>
        /// Wraps arbitrary text as an XPath string literal, picking quotes it does not contain:
        /// it's becomes "it's", and plain abc becomes 'abc'.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // Text with both quote kinds is split around each apostrophe: a'b"c becomes
            // concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Returns [English, Arabic] for a block id, or null if the table cannot load or no element
        /// matches; blockId must not be null since it is trimmed.
        /// </summary>
        public static string[] GetGovernorateName(string blockId)
        {
            if (governorateXmlDoc == null)
            {
                governorateXmlDoc = loadXMLFromResources(GOV_TABLE_XML);
            }
            if (governorateXmlDoc != null)
            {
                System.Xml.XmlElement root = governorateXmlDoc.DocumentElement;
                System.Xml.XmlNode node = root.SelectSingleNode("//Governorate[@BlockID=" + ToXPathLiteral(blockId.Trim()) + "]");

                if (node != null)
                {
                    // Names are read from the parent of the matched Governorate element, not from
                    // the element itself; a missing attribute yields "".
                    var govNameEnglish = node.ParentNode.Attributes.GetNamedItem("GovernorateNameEnglish");
                    var govNameArabic = node.ParentNode.Attributes.GetNamedItem("GovernorateNameArabic");
                    return new string[] { govNameEnglish != null ? govNameEnglish.Value.Trim() : "",
                        govNameArabic != null ? govNameArabic.Value.Trim() : ""};
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape as GetGovernorateName, but the names sit on the matched
        /// LabourForceParticipation element itself.
        /// </summary>
        public static string[] LFPName(string lfpCode)
        {
            if (lfpXmlDoc == null)
            {
                lfpXmlDoc = loadXMLFromResources(LABOUR_FORCE_TABLE_XML);
            }
            if (lfpXmlDoc != null)
            {
                System.Xml.XmlElement LFPElement = lfpXmlDoc.DocumentElement;
                System.Xml.XmlNode node = LFPElement.SelectSingleNode("//LabourForceParticipation[@LfpId=" + ToXPathLiteral(lfpCode.Trim()) + "]");

                if (node != null)
                {
                    return new string[] { node.Attributes.GetNamedItem("LfpNameEnglish") != null ? node.Attributes.GetNamedItem("LfpNameEnglish").Value.Trim() : "",
                        node.Attributes.GetNamedItem("LfpNameArabic") != null ? node.Attributes.GetNamedItem("LfpNameArabic").Value.Trim() : ""};
                }
            }
            return null;
        }
        //ICAO 3 codes for country
        public static object[] CountryNameAndIACOCode(string countryId)
        {
            if (countriesXmlDoc == null)
            {
                countriesXmlDoc = loadXMLFromResources(COUNTRIES_TABLE_XML);
            }
            if (countriesXmlDoc != null)
            {
                System.Xml.XmlElement root = countriesXmlDoc.DocumentElement;

                // Surrounding whitespace is trimmed from the id first, so a padded id still
                // matches.
                System.Xml.XmlNode node = root.SelectSingleNode("//Country[@CountryID=" + ToXPathLiteral(countryId.Trim()) + "]");

                if (node != null)
                {
                    // Returns [English, Arabic, ICAO code, alpha-2, alpha-3, flag PNG bytes], or
                    // null when the country is not found.
                    string alpha2 = node.Attributes.GetNamedItem("Alpha2Code") != null ? node.Attributes.GetNamedItem("Alpha2Code").Value.Trim() : "";
                    return new object[] { node.Attributes.GetNamedItem("EnglishCountryName") != null ? node.Attributes.GetNamedItem("EnglishCountryName").Value.Trim() : "",
                    node.Attributes.GetNamedItem("ArabicCountryName") != null ? node.Attributes.GetNamedItem("ArabicCountryName").Value.Trim() : "" ,
                    node.Attributes.GetNamedItem("IACOCode") != null ? node.Attributes.GetNamedItem("IACOCode").Value.TrimEnd() : "",
                    alpha2, node.Attributes.GetNamedItem("Alpha3Code") != null ? node.Attributes.GetNamedItem("Alpha3Code").Value.Trim() : "",
                    flagBytes(alpha2)};
                }
            }
            return null;
        }
        /// <summary>
        /// The mini flag of a country as PNG bytes; empty when there is none.
        /// </summary>
        private static byte[] flagBytes(string alpha2)
        {
            // Resource key is built from the lowercased code, e.g. "FR" looks up "Alpha2_fr".
            var flag = Country_flags_mini.ResourceManager.GetObject("Alpha2_" + alpha2.ToLowerInvariant()) as System.Drawing.Bitmap;
            if (flag == null)
            {
                // An empty array rather than null keeps the sixth slot of the country result
                // non-null.
                return new byte[0];
            }
            using (var png = new MemoryStream())
            {
                // Whatever form the resource has, the bytes returned are always PNG-encoded.
                flag.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        public static string[] SCDisplayLabel(string elementId)
        {
            // Only slots 0 and 1 are ever filled; when no element matches, all three stay null, so
            // the array itself is never null.
            string[] returnValues = new string[3];
            if (scDisplayLabels == null)
            {
                scDisplayLabels = loadXMLFromResources(SCDISPLAY_TABLE_XML);
            }
            if (scDisplayLabels != null)
            {
                System.Xml.XmlElement root = scDisplayLabels.DocumentElement;

                System.Xml.XmlNode node = root.SelectSingleNode("//Elements[@ElementID=" + ToXPathLiteral(elementId.Trim()) + "]");

                if (node != null)
                {
                    returnValues[0] = node.Attributes.GetNamedItem("EnglishName") != null ? node.Attributes.GetNamedItem("EnglishName").Value.Trim() : "";
                    returnValues[1] = node.Attributes.GetNamedItem("ArabicName") != null ? node.Attributes.GetNamedItem("ArabicName").Value.Trim() : "";
                }
            }
            return returnValues;
        }
    }
}
