/*
 * Immutable run of text with a bold flag, which is off unless requested.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public class RichText : IRichText
    {
        public RichText(string text, bool isBold = false)
        {
            Text = text;
            IsBold = isBold;
        }

        public string Text { get; }
        public bool IsBold { get; }
    }
}
