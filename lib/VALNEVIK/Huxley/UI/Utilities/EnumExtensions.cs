using System;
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

        /// <summary>The Languages text "Type_Value_Variant" (such as a region's full name), else the value's usual text.</summary>
        public static string GetLocalisedText(this Enum value, IUIProductProfile productProfile, string variant)
        {
            var text = typeof(Languages).GetProperty(value.GetType().Name + "_" + value + "_" + variant);
            return text != null ? (string)text.GetValue(null) : value.GetLocalisedText(productProfile);
        }
    }
}
