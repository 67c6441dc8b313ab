/*
 * Check-out attempt outcomes: None is the zero default and is distinct from Success; the other
 * members name failures or Unknown.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public enum CheckoutFault
    {
        None,
        CompanyFileAlreadyCheckedOut,
        UpgradeOrRestoreInProgress,
        Unknown,
        Success,
        FailedLocalFileIsCorrupted,
        SyncPollingTimeout,
        CompanyFileIsInMaintenance,
        DataCenterOffline
    }
}
