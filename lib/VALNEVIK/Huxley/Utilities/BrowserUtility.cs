using System;
using System.Diagnostics;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Opens web addresses in the user's default browser.</summary>
    public class BrowserUtility : IDisposable, IBrowserUtility
    {
        private Process _process;

        public void LaunchWebBrowser(string url)
        {
            _process = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public void Dispose()
        {
            _process?.Dispose();
            _process = null;
        }
    }
}
