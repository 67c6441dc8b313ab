/*
 * Turns a flat XML element of child items into a string dictionary keyed by each child's key
 * attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace VALNEVIK.Huxley.Utilities.Serialization
{
    public static class XmlHelper
    {
        /// <summary>Reads a dictionary written as &lt;root&gt;&lt;item key="..."&gt;value&lt;/item&gt;...&lt;/root&gt;; empty for no text.</summary>
        public static Dictionary<string, string> DeserializeDictionaryFromXmlString(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return new Dictionary<string, string>();
            }
            // A child without a key attribute is keyed by its element name. Two equal keys throw
            // ArgumentException from ToDictionary.
            return XElement.Parse(xml).Elements().ToDictionary(e => (string)e.Attribute("key") ?? e.Name.LocalName, e => e.Value);
        }
    }
}
