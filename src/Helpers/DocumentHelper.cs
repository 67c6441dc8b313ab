/*
 * Turns a byte count held in a string into kilobytes of 1000 bytes, rounded to two decimals and
 * formatted with the invariant culture; empty or non-integer text gives null.
 */
using System;
using System.Globalization;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public partial class DocumentHelper
    {
        public static string ConvertFileSizeToKb(string fileSizeInBytes)
        {
            if (string.IsNullOrEmpty(fileSizeInBytes))
            {
                return null;
            }
            if (!long.TryParse(fileSizeInBytes, out long fileSize))
            {
                return null;
            }

            // For example, "1536" becomes 1.536 and is returned as "1.54", always with a dot as
            // the separator.
            return Math.Round(fileSize / 1000d, 2).ToString(CultureInfo.InvariantCulture);
        }
    }
}
