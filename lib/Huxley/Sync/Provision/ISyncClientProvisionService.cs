namespace Huxley.Sync.Provision
{
    /// <summary>Sets up the local copy of an online company file for syncing.</summary>
    public interface ISyncClientProvisionService
    {
        void MarkAsCheckedInOutReadOnly();
    }
}
