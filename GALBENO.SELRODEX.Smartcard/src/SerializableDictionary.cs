/*
 * Lets a Dictionary take part in XmlSerializer output, as SmartcardData's extra-data properties
 * do. WriteXml emits one item per entry and ReadXml parses them back with Add, so the two must
 * agree on element and attribute names. Keys and values pass through Convert.ChangeType, and a
 * missing value attribute marks a null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using log4net;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using System.Reflection;

namespace GALBENO.SELRODEX.Smartcard
{
    /// <summary>
    /// Reads and writes an XML shape of its own: item elements carrying key and value as
    /// attributes, a byte array value as base64 text.
    /// </summary>
    [XmlRootAttribute("dictionary")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// IXmlSerializable implementations return null here; the XML shape is fixed by ReadXml and
        /// WriteXml.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
			return null;
        }


        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The flag must be read before Read moves past the wrapper element; an empty wrapper
            // such as dictionary/ has no end tag, so returning early keeps ReadEndElement from
            // failing.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.MoveToContent();
                // Add throws on a duplicate key, so XML with two items of the same key fails to
                // load; Convert.ChangeType also throws when the key text cannot become TKey.
                TKey key = (TKey)Convert.ChangeType(reader.GetAttribute("key"), typeof(TKey));
                // An item without a value attribute held a null value.
                string valueText = reader.GetAttribute("value");
                TValue value = valueText == null ? default(TValue) : (TValue)(typeof(TValue) == typeof(byte[]) ? Convert.FromBase64String(valueText) : Convert.ChangeType(valueText, typeof(TValue)));

                this.Add(key, value);

                // Skip moves past the whole item, child content included, and MoveToContent skips
                // whitespace so the loop test sees the next item or the wrapper's end tag.
                reader.Skip();
                reader.MoveToContent();

            }
            // Consumes the wrapper's end tag so the caller's reader continues after this
            // dictionary.
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            byte[] array;
            string arrayStr;
            // Only item elements are written; XmlSerializer writes the wrapping element named
            // after the property. Example: a mapped to x and b mapped to null become item key=a
            // value=x and item key=b, which read back as the same two entries.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");
                writer.WriteStartAttribute("key");
                log.DebugFormat("Key={0}", key);
                writer.WriteValue(key);
                writer.WriteEndAttribute();
                var value = this[key];
                // A null value writes no value attribute, which ReadXml turns back into null.
                if (value != null)
                {
                    log.DebugFormat("Value ={0}", value);
                    writer.WriteStartAttribute("value");
                    if (value.GetType().FullName.Equals("System.Byte[]"))
                    {

                        array = (value as byte[]);
                       
                        
                        writer.WriteValue(array);
                        writer.WriteEndAttribute();
                    }
                    else
                    {
                        arrayStr = (value as string);
                        // Trailing NUL characters are dropped, so ABC followed by two NULs is
                        // written as ABC; NULs elsewhere are kept.
                        arrayStr = arrayStr.TrimEnd('\0');
                       
                        
                        writer.WriteValue(arrayStr);
                        writer.WriteEndAttribute();
                        
                    }
                   
                }
                writer.WriteEndElement();
            }
        }
    }
}
