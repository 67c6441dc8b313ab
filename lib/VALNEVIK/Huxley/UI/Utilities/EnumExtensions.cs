using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The display text of an enum value: the Languages text named "Type_Value_Region" for the
        /// product's region, else "Type_Value", else the value's own name.
        /// </summary>
        public static string GetLocalisedText(this Enum value, IUIProductProfile productProfile)
        {
            var name = value.GetType().Name + "_" + value;
            var text = typeof(Languages).GetProperty(name + "_" + productProfile?.ComplianceRegion) ?? typeof(Languages).GetProperty(name);
            return text != null ? (string)text.GetValue(null) : value.ToString();
        }

        /// <summary>Each value of the enum type with its display text, in declaration order.</summary>
        public static List<KeyValuePair<Enum, string>> GetEnumLocalisedTextList(this Type enumType, IUIProductProfile productProfile = null)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Select(v => new KeyValuePair<Enum, string>(v, v.GetLocalisedText(productProfile))).ToList();
        }

        /// <summary>The enum value's text in a named form (such as "FullName"): the Languages text "Type_Value_Form", else its plain display text.</summary>
        public static string GetLocalisedText(this Enum value, IUIProductProfile productProfile, string format)
        {
            var text = typeof(Languages).GetProperty(value.GetType().Name + "_" + value + "_" + format);
            return text != null ? (string)text.GetValue(null) : value.GetLocalisedText(productProfile);
        }

        public static string GetLocalisedText(this Enum value)
        {
            return value.GetLocalisedText(null);
        }
    }
}
