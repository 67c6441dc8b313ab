using VALNEVIK.Huxley.UI.Controllers.Helpers;

namespace VALNEVIK.Huxley.Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>Whether the text holds '&lt;' or '&gt;', as embedded HTML does.</summary>
        public static bool ContainsAngleBrackets(this string text)
        {
            return !string.IsNullOrEmpty(text) && (text.IndexOf('<') != -1 || text.IndexOf('>') != -1);
        }

        public static bool ContainsUrl(this string text)
        {
            return RegexHelper.ContainsUrl(text);
        }
    }
}
