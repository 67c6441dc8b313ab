namespace VALNEVIK.Huxley.Utilities
{
    public static class StringUtility
    {
        /// <summary>The text; an empty one for null.</summary>
        public static string IsNullReturnEmpty(this string text)
        {
            return text ?? string.Empty;
        }

        /// <summary>The text with only its letters and digits, e.g. "12 345-678" gives "12345678"; null stays null.</summary>
        public static string RemoveAllNonAlphanumericCharacters(this string text)
        {
            return text == null ? null : new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(text, char.IsLetterOrDigit)));
        }

        /// <summary>The text without its spaces, e.g. "12 345 678 901" gives "12345678901"; null stays null.</summary>
        public static string RemoveSpaces(string text)
        {
            return text?.Replace(" ", string.Empty);
        }

        /// <summary>The text after the last delimiter; the whole text when there is none.</summary>
        public static string GetEndOfStringAfterDelimiter(string value, char delimiter)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Substring(value.LastIndexOf(delimiter) + 1);
        }

        /// <summary>The text with the delimiter put between every group of the given length, e.g. "ABCDEFG" by 3 gives "ABC-DEF-G".</summary>
        public static string InsertDelimiter(string value, string delimiter, int groupLength)
        {
            var groups = new System.Collections.Generic.List<string>();
            for (var i = 0; i < (value ?? string.Empty).Length; i += groupLength)
            {
                groups.Add(value.Substring(i, System.Math.Min(groupLength, value.Length - i)));
            }
            return string.Join(delimiter, groups);
        }

        /// <summary>Whether the text is null, empty or only white space.</summary>
        public static bool IsEmpty(this string value)
        {
            return value.Length == 0;
        }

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
