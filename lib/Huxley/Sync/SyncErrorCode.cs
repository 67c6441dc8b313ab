/*
 * Sync failure codes: none, or a failed company file update.
 */
namespace Huxley.Sync
{
    public enum SyncErrorCode
    {
        None,
        VALNEVIKSyncCompanyFileUpdateFailed
    }
}
