namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>What the library browser is opened to do.</summary>
    public enum LibraryBrowserActionParameter
    {
        OpenFile,
        SelectCompanyFile,
        SelectFolder,
        SelectServer
    }
}
