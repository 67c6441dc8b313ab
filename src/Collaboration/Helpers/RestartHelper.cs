using System.Diagnostics;
using System.Threading;
using Squirrel;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers
{
    /// <summary>
    /// Provides functions to restart both the Setup.exe version and the web Squirrel versions.
    /// </summary>
    internal class RestartHelper : IRestartHelper
    {
        public void RestartApp()
        {
            UpdateManager.RestartApp();
        }

        /// <summary>
        /// Starts the other executable, waits briefly so it can launch, then ends this process with
        /// exit code 0.
        /// </summary>
        public void RestartApp(string path)
        {
            Process.Start(path);
            Thread.Sleep(500);
            System.Environment.Exit(0);
    }
}
}
