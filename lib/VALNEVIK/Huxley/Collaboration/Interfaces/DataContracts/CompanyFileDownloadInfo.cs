namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>Where a prepared company file can be downloaded from, once it is ready.</summary>
    public class CompanyFileDownloadInfo
    {
        public CompanyFileDownloadStatus Status { get; set; }
        public string BlobContainerUri { get; set; }
        public string BlobSharedAccessKey { get; set; }
    }
}
