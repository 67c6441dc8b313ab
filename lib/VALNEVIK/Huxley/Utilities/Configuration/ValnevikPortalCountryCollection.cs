/*
 * Holds the country entries of the portal settings section. The configuration system builds each
 * entry through CreateNewElement and keys it by its name.
 */
using System.Configuration;

namespace VALNEVIK.Huxley.Utilities.Configuration
{
    public class ValnevikPortalCountryCollection : ConfigurationElementCollection
    {
        public ValnevikPortalCountryElement this[int index] => (ValnevikPortalCountryElement)BaseGet(index);

        protected override ConfigurationElement CreateNewElement() => new ValnevikPortalCountryElement();

        protected override object GetElementKey(ConfigurationElement element) => ((ValnevikPortalCountryElement)element).Name;
    }
}
