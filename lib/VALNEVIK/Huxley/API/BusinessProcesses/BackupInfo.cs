using System;

namespace VALNEVIK.Huxley.API.BusinessProcesses
{
    /// <summary>What a backup archive holds: the company file's name in it, when it was backed up and its size.</summary>
    public class BackupInfo
    {
        public string FileName { get; set; }
        public DateTime BackupDate { get; set; }
        public long Size { get; set; }
    }
}
