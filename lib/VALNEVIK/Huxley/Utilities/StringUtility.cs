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

        /// <summary>Whether the text is null, empty or only white space.</summary>
        public static bool IsBlank(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>The enum value of that name, or the given default when the text names none.</summary>
        public static T ToEnumValue<T>(this string value, T defaultValue) where T : struct
        {
            return System.Enum.TryParse(value, out T result) ? result : defaultValue;
        }
    }
}
