namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>The folder the local library server shares: the local library folder of this computer.</summary>
    public class LibraryPathHelper : ILibraryPathHelper
    {
        public string LibraryRoot => new MyLocalLibraryPathHelper().GetLocalLibraryRoot();
    }
}
