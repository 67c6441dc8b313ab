/*
 * Detects URLs in text.
 */
using System.Text.RegularExpressions;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    /// <summary>
    /// Class for Regex
    /// </summary>
    public static class RegexHelper
    {
        static public readonly Regex UrlRegex = new Regex(@"(?i)(
                (?:https?:\/\/|www\.)\S+
            )",
          RegexOptions.IgnoreCase
          | RegexOptions.Compiled
          | RegexOptions.IgnorePatternWhitespace);

        static public bool ContainsUrl(string input)
        {
            // A null input throws here.
            return UrlRegex.IsMatch(input);
        }
    }
}
