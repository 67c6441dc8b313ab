using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.EmailAssistant
{
    public static class StringExtension
    {
        /// <summary>
        /// Null is returned unchanged rather than replaced; only a non-null empty string takes the
        /// replacement.
        /// </summary>
        public static string SetIfEmpty(this string originalString, string toBeReplacedWith)
        {
            if (originalString == null)
                return null;

            if (originalString.IsEmpty())
                originalString = toBeReplacedWith;

            return originalString;
        }
    }
}
