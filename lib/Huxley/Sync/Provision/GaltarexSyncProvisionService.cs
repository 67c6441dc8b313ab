namespace Huxley.Sync.Provision
{
    /// <summary>The sync provisioning of a local copy that the check-in uses; the same as for any local copy.</summary>
    public class GaltarexSyncProvisionService : MyoxSyncProvisionService
    {
        public GaltarexSyncProvisionService(string filePath) : base(filePath)
        {
        }
    }
}
