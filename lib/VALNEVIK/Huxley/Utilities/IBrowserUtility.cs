namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Opens web addresses; tests can pass their own.</summary>
    public interface IBrowserUtility
    {
        void LaunchWebBrowser(string url);
    }
}
