using System;

using Huxley.Sync.Client.Providers;

namespace Huxley.Sync.Client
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

        /// <summary>The local copy the sync was to work on was not found.</summary>
        public bool LocalFileMissing { get; set; }
    }
}
