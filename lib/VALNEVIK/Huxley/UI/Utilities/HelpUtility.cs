using System.Windows.Forms;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>Opens the program's help, which is on the help website.</summary>
    public static class HelpUtility
    {
        public static void LaunchHelp(string helpLink, Control owner = null)
        {
            new BrowserUtility().LaunchWebBrowser(helpLink);
        }
    }
}
