using System;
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
    }
}
