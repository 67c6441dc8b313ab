using System;
using System.Globalization;

namespace VALNEVIK.Huxley.API.Core
{
    public static class PropertyObjectExtensions
    {
        /// <summary>The property's value as a whole number, or the default when it has none or is not one.</summary>
        public static int ToIntOrDefault(this PropertyObject property, int defaultValue)
        {
            int value;
            return int.TryParse(Convert.ToString(property?.Value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
