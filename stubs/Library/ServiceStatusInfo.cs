// Stands in for asking this computer's library locator which library servers run. No library
// server runs here, so company files in the library folder are opened directly.
namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public class ServiceStatusInfo : IServiceStatusInfo
    {
        public bool AreCompleteSetOfLocalServersRunning(System.Version version) => false;

        public bool AreLocatorAndLibraryServersRunning => false;
    }
}
