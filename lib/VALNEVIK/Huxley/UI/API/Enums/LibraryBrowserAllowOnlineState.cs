namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Whether the library browser may show online files.</summary>
    public enum LibraryBrowserAllowOnlineState
    {
        DisallowOnline,
        AllowOnline
    }
}
