using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Resources
{
    public static class CountryResourceHelper
    {
        /// <summary>The English names of the countries the system knows, in order.</summary>
        public static List<string> ValidCountryNames => CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => new RegionInfo(c.Name).EnglishName).Distinct().OrderBy(n => n).ToList();
    }
}
