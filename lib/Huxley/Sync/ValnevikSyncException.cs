using System;

namespace Huxley.Sync
{
    /// <summary>The online sync service could not go on with a sync; the local copy has to be set up to sync again.</summary>
    public class ValnevikSyncException : Exception
    {
        public ValnevikSyncException(string message) : base(message)
        {
        }

        public ValnevikSyncException(SyncErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public SyncErrorCode ErrorCode { get; }
    }
}
