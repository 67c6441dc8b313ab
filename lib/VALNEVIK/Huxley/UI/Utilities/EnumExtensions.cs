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
        /// product's region, else "Type_Value", else the value's own name. A value of several names
        /// (Equity, also owner) is known by the first of them, in their declared order, that has a text, else by its first name.
        /// </summary>
        public static string GetLocalisedText(this Enum value, IUIProductProfile productProfile)
        {
            var names = value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(f => Equals(f.GetValue(null), value)).Select(f => value.GetType().Name + "_" + f.Name).DefaultIfEmpty(value.GetType().Name + "_" + value).ToList();
            var text = names.Select(name => typeof(Languages).GetProperty(name + "_" + productProfile?.ComplianceRegion) ?? typeof(Languages).GetProperty(name)).FirstOrDefault(t => t != null);
            return text != null ? (string)text.GetValue(null) : names[0].Substring(value.GetType().Name.Length + 1);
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
