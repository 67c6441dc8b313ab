using VALNEVIK.Huxley.VersionIndependent.Utilities.VersionManagement;

namespace VALNEVIK.Huxley.UI.API.AutoUpdates
{
    /// <summary>The version running now and the version an automatic update has downloaded, if any.</summary>
    public interface IAutoUpdatedVersionProvider
    {
        HuxleyVersion CurrentVersion { get; }
        HuxleyVersion UpdatedVersion { get; }
    }
}
