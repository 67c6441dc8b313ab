namespace VALNEVIK.Huxley.UI.Framework.Extensions
{
    public static class StringExtensions
    {
        /// <summary>Cuts the text to maxLength characters, ending it with the suffix when it was cut.</summary>
        public static string Truncate(this string text, int maxLength, string suffix)
        {
            return text.Length <= maxLength ? text : text.Substring(0, maxLength) + suffix;
        }
    }
}
