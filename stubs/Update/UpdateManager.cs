// Stand-in for the third-party installer and updater library, which can't be had here. Restarting
// the application starts this program again and ends the running copy.
using System;
using System.Diagnostics;
using System.Reflection;

namespace Squirrel
{
    public static class UpdateManager
    {
        public static void RestartApp()
        {
            Process.Start(Assembly.GetEntryAssembly().Location);
            Environment.Exit(0);
        }
    }
}
