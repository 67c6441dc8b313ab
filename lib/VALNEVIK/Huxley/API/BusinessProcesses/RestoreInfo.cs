namespace VALNEVIK.Huxley.API.BusinessProcesses
{
    /// <summary>Where a backup is restored to: a company file path on this computer or a library, or the cloud.</summary>
    public class RestoreInfo
    {
        public string TargetFilePath { get; set; }
        public bool IsLocalAccessMode { get; set; } = true;
        public bool IsOnline { get; set; }
        public string CompanyFileId { get; set; }
    }
}
