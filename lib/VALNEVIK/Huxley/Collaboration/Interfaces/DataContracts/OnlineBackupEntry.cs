using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>One backup of a company file kept by the online service.</summary>
    public class OnlineBackupEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long BlobSize { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
