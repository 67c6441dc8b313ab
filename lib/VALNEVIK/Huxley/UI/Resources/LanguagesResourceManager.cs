using System.Globalization;
using System.Resources;

namespace VALNEVIK.Huxley.UI.Resources
{
    /// <summary>Looks up the program's texts by name; a name with no text gives null.</summary>
    public class LanguagesResourceManager : ResourceManager
    {
        public override string GetString(string name, CultureInfo culture)
        {
            return typeof(Languages).GetProperty(name)?.GetValue(null) as string;
        }
    }
}
