namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Opens web addresses in the user's default browser.</summary>
    public interface IBrowserUtility
    {
        void LaunchWebBrowser(string url);
    }
}
