namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    /// <summary>Where a library is browsed: the local folders, a library server, or online.</summary>
    public interface ILibraryContext
    {
    }
}
