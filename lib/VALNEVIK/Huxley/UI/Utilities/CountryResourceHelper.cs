using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class CountryResourceHelper
    {
        /// <summary>The English names of the countries the computer knows, in alphabetical order.</summary>
        public static List<string> ValidCountryNames =>
            CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(c => new RegionInfo(c.Name).EnglishName).Distinct().OrderBy(n => n).ToList();
    }
}
