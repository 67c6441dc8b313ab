using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>Opens the online service's web pages in the browser.</summary>
    public static class CollabHelper
    {
        public static void LaunchWebsite(string url)
        {
            using (var browser = new BrowserUtility())
            {
                browser.LaunchWebBrowser(url);
            }
        }
    }
}
