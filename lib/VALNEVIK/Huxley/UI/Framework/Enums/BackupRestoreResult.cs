namespace VALNEVIK.Huxley.UI.Framework.Enums
{
    /// <summary>Where an online backup or restore stands, as the online service reports it.</summary>
    public enum BackupRestoreResult
    {
        None,
        Started,
        Initiated,
        InProgress,
        Succeeded,
        SucceededInTrialMode,
        Failed,
        Cancelled,
        Aborted,
        SystemUnavailable,
        Completed,
        TimedOut
    }
}
