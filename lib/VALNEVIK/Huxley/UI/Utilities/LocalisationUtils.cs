using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class LocalisationUtils
    {
        /// <summary>The text of the Languages string of that name; the name itself when there is none.</summary>
        public static string GetLocalisedText(string key, IUIProductProfile productProfile)
        {
            var property = typeof(Languages).GetProperty(key);
            return property == null ? key : (string)property.GetValue(null);
        }

        public static string GetFormattedDateShort(this System.DateTime date, System.Globalization.CultureInfo culture)
        {
            return date.ToString("d", culture);
        }
    }
}
