namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>What the user chose on the welcome screen.</summary>
    public enum WelcomeSelection
    {
        None,
        ShowLibraryBrowser,
        OpenReadOnlyFile,
    }
}
