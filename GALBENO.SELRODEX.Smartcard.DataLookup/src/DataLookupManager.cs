/*
 * Looks up country codes in an XML table embedded in the assembly as a manifest resource. The
 * table is parsed on the first lookup and cached in a static field that both public readers share.
 * Each reader finds a countryCode element matching the trimmed card country and id, then returns
 * an attribute of that element's parent.
 */
using System.IO;
using System.Xml;
using System.Reflection;


using log4net;
using GALBENO.SELRODEX.Smartcard.SharedLogger;

namespace GALBENO.SELRODEX.Smartcard.Data.Lookup
{
    public static class DataLookupManager
    {
        static ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string resourceLocation = "GALBENO.SELRODEX.Smartcard.Drarenex.Lookup.Xml.";    	

        private const string COUNTRIES_ISO_MAPPING_XML = "CountryISOCodes.xml";

        /// <summary>
        /// Cached parsed table; it stays null while the resource is missing, so every later call
        /// tries the load again.
        /// </summary>
        static XmlDocument isoCountriesXmlDoc;

        /// <summary>
        /// Logs and returns null when no resource has the prefix plus file name, rather than
        /// throwing.
        /// </summary>
        private static XmlDocument loadXMLFromResources(string resourceName)
        {
            string location = resourceLocation + resourceName;

            Assembly asm = Assembly.GetExecutingAssembly();
            Stream stream;
			
            if ((stream = asm.GetManifestResourceStream(location)) == null)
            {
                log.Error("Cannot load Country ISO Codes Stream from assembly " + location);
                return null;
            }
            using (XmlReader xreader = new XmlTextReader(stream))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xreader);
                return xdoc;
            }
        }

        public static string ReadCountryIsoCode(string cardCountry, string countryId)
        {
            if (isoCountriesXmlDoc == null)
            {
                isoCountriesXmlDoc = loadXMLFromResources(COUNTRIES_ISO_MAPPING_XML);
            }
            if (isoCountriesXmlDoc != null)
            {
                XmlNode node;
                XmlElement root = isoCountriesXmlDoc.DocumentElement;
                // Both inputs are trimmed and placed in the XPath. For example, "DE " and " 1"
                // select a countryCode with CardCountry='DE' and Code='1', and the first match is
                // used.
                node = root.SelectSingleNode("//countryCode[@CardCountry='" + cardCountry.Trim() + "'][@Code='" + countryId.Trim() + "']");
                if (node != null)
                {
                    // An empty string means a match was found but its parent has no IsoCode. The
                    // null below means no match or no loaded table.
                    return (node.ParentNode.Attributes.GetNamedItem("IsoCode") != null) ? node.ParentNode.Attributes.GetNamedItem("IsoCode").Value.Trim() : "";
                }
            }
            return null;
        }

        public static string ReadCountryIacoCode(string cardCountry, string countryId)
        {
            if (isoCountriesXmlDoc == null)
            {
                isoCountriesXmlDoc = loadXMLFromResources(COUNTRIES_ISO_MAPPING_XML);
            }
            if (isoCountriesXmlDoc != null)
            {
                XmlNode node;
                XmlElement root = isoCountriesXmlDoc.DocumentElement;
                node = root.SelectSingleNode("//countryCode[@CardCountry='" + cardCountry.Trim() + "'][@Code='" + countryId.Trim() + "']");
                if (node != null)
                {
                    // Same parent lookup as the ISO reader, but it reads the IacoCode attribute
                    // instead.
                    return (node.ParentNode.Attributes.GetNamedItem("IacoCode") != null) ? node.ParentNode.Attributes.GetNamedItem("IacoCode").Value.Trim() : "";
                }
            }
            return null;
        }
    }
}
