namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>What the user chose in a subscription dialog, or the subscription state it showed.</summary>
    public enum DialogResultStatus
    {
        SBUFSTGracePeriod,
        SBUFSAPostGracePeriod,
        SBUFSEnded,
        Open,
        ExpiredOpenReadOnly,
        Subscribe,
        Update,
        RemindMeLater,
        Error,
        LaunchPortalAndCancelDueToNoEntitlement,
        LaunchPortalAndCancelDueToNoLicenses,
        NoActiveCompanyFilesLaunchPortalAndCancel,
        EntitledForFreeSubscriptionLaunchPortalAndContinue,
        EntitledPlusLaunchPortalAndContinue,
        LaunchPortalAndContinue,
    }
}
