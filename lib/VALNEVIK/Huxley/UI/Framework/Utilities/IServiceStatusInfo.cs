namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>Whether this computer's library servers run.</summary>
    public interface IServiceStatusInfo
    {
        bool AreCompleteSetOfLocalServersRunning(System.Version version);
        bool AreLocatorAndLibraryServersRunning { get; }
    }
}
