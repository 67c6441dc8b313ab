using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.EmailAssistant
{
    public static class StringExtension
    {
        /// <summary>
        /// A null or empty string is replaced with the given value.
        /// </summary>
        public static string SetIfEmpty(this string originalString, string toBeReplacedWith)
        {
            if (originalString == null)
                return toBeReplacedWith;

            if (originalString.IsEmpty())
                originalString = toBeReplacedWith;

            return originalString;
        }
    }
}
