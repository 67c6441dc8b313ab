/*
 * Stores hover help split into lines and joins them back with the platform newline on conversion
 * to string.
 */
using System;

namespace VALNEVIK.Huxley.UI.API.Utilities
{
    /// <summary>A field's hover help, a line of text each.</summary>
    public class HoverHelpEntry
    {
        public HoverHelpEntry(string text)
        {
            // CRLF is tried before LF, so "a\r\nb" gives ["a","b"]. text must not be null.
            HelpText = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        public string[] HelpText { get; }

        public static implicit operator string(HoverHelpEntry entry)
        {
            // A null entry converts to an empty string.
            return entry == null ? string.Empty : string.Join(Environment.NewLine, entry.HelpText);
        }
    }
}
