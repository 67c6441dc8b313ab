using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class EnumHelperExtensionMethods
    {
        /// <summary>The display text of an enum value for the product's region.</summary>
        public static string GetLocalisedText(Enum value, IUIProductProfile productProfile)
        {
            return value.GetLocalisedText(productProfile);
        }

        /// <summary>Every value of the enum with its display text, in the order of their numbers.</summary>
        public static IList<KeyValuePair<Enum, string>> GetEnumLocalisedTextListOrderedByKey(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Distinct().OrderBy(v => Convert.ToInt64(v))
                .Select(v => new KeyValuePair<Enum, string>(v, v.GetLocalisedText(null)))
                .ToList();
        }

        /// <summary>Every value of the enum with its number and display text, for a list to choose from.</summary>
        public static IEnumerable<KeyValueTriplet<Enum, T, string>> GetEnumExtendedBindingList<T>(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>()
                .Select(v => new KeyValueTriplet<Enum, T, string>(v, (T)Convert.ChangeType(v, typeof(T)), v.GetLocalisedText(null)))
                .ToList();
        }
    }
}
