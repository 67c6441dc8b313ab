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
            // The online web application's pages can't be had here: their stand-in serves those it can (stubs/Online/WebAppPages.cs).
            if (Online.WebAppPages.Open(url))
            {
                return;
            }
            _process = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public void Dispose()
        {
            _process?.Dispose();
            _process = null;
        }
    }
}
