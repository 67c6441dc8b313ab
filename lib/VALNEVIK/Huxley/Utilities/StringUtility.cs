namespace VALNEVIK.Huxley.Utilities
{
    public static class StringUtility
    {
        /// <summary>The text after the last delimiter; the whole text when there is none.</summary>
        public static string GetEndOfStringAfterDelimiter(string value, char delimiter)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Substring(value.LastIndexOf(delimiter) + 1);
        }
    }
}
