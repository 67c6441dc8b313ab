using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class CollabHelper
    {
        public static void LaunchWebsite(string url)
        {
            new BrowserUtility().LaunchWebBrowser(url);
        }
    }
}
