namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>Where the local library of company files is on this computer.</summary>
    public interface IMyLocalLibraryPathHelper
    {
        string GetLocalLibraryRoot();
        bool IsFileInLibrary(string fileName);
    }
}
