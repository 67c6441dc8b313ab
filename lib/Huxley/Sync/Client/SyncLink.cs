using System;

namespace Huxley.Sync.Client
{
    /// <summary>One local working copy of an online company file, as the link file keeps it.</summary>
    public class SyncLink
    {
        public Guid OnlineCompanyFileId { get; set; }
        public Guid DataFileGuid { get; set; }
        public string LocalFilePath { get; set; }
        public DateTime? LastSynced { get; set; }
        public bool IsCheckedOut { get; set; }
        public int CheckOutRevision { get; set; }
        public bool AutoSync { get; set; }
        /// <summary>Seconds between automatic syncs.</summary>
        public int Interval { get; set; }
    }
}
