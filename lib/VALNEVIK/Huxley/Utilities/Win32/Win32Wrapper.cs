/*
 * Opens a web page, program, PDF or text file. Each call starts the process and at once disposes
 * the returned handle, without waiting for the process.
 */
using System.Diagnostics;

namespace VALNEVIK.Huxley.Utilities.Win32
{
    public static class Win32Wrapper
    {
        public static void LaunchWebBrowser(string url)
        {
            // UseShellExecute lets the shell choose the default browser or viewer for the URL or
            // file.
            using (Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }))
            {
            }
        }

        public static void LaunchExecutable(ProcessStartInfo startInfo)
        {
            using (Process.Start(startInfo))
            {
            }
        }

        public static void LaunchPdf(string path)
        {
            using (Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }))
            {
            }
        }

        public static void LaunchTextFile(string path)
        {
            using (Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }))
            {
            }
        }
    }
}
