using System;

namespace Huxley.Sync.Client
{
    /// <summary>Which online company file a local file is synced with.</summary>
    public class SyncDetails
    {
        public Guid CompanyFileId { get; set; }
        public string LocalFilePath { get; set; }
    }
}
