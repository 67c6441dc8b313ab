using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>Opens the program's help: a web address in the browser, a help file from the Help folder beside the program.</summary>
    public static class HelpUtility
    {
        public static void LaunchHelp(string fileName, Control control = null)
        {
            var target = Uri.IsWellFormedUriString(fileName, UriKind.Absolute) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", fileName);
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }
    }
}
