using System;

namespace Huxley.Sync.Client.Providers
{
    /// <summary>The stage a sync has reached, with the error it ended on, if any.</summary>
    public class CloudSyncProviderProgressEventArgs : EventArgs
    {
        public CloudSyncProviderProgressEventArgs(SyncStatus jobStatus, Exception exception = null)
        {
            JobStatus = jobStatus;
            Exception = exception;
        }

        public SyncStatus JobStatus { get; }

        public Exception Exception { get; }
    }
}
