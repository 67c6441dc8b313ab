using System;
using System.Text.RegularExpressions;

namespace VALNEVIK.Huxley.Utilities
{
    public static class EnumTextExtensions
    {
        /// <summary>The value's name in words, in lower case after the first: TwiceMonthly is "Twice monthly".</summary>
        public static string GetText(this Enum value)
        {
            var words = Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            return words.Substring(0, 1) + words.Substring(1).ToLowerInvariant();
        }
    }
}
