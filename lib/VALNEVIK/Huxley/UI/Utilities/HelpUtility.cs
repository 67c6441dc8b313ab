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
            _helpWindow = Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }

        /// <summary>Help asked for from a message: it opens as any help does.</summary>
        public static void LaunchHelp(string fileName, MessageBoxAlert messageBoxAlert)
        {
            LaunchHelp(fileName);
        }

        private static Process _helpWindow;

        /// <summary>Closes the help the program opened, so help for the next company file starts afresh.</summary>
        public static void ResetHelpUtility()
        {
            if (_helpWindow != null && !_helpWindow.HasExited)
            {
                _helpWindow.CloseMainWindow();
            }
            _helpWindow = null;
        }
    }
}
