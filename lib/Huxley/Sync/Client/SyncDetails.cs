using System;

namespace Huxley.Sync.Client
{
    /// <summary>Which online company file a local file is synced with.</summary>
    public class SyncDetails
    {
        public Guid OnlineCompanyFileId { get; set; }
    }
}
