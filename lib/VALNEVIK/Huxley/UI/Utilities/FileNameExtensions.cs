using System.IO;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class FileNameExtensions
    {
        /// <summary>The text with each character a file name cannot hold replaced by '_'.</summary>
        public static string ToFileName(this string text)
        {
            return text == null ? null : new string(text.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
        }
    }
}
