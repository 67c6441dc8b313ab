namespace VALNEVIK.Huxley.UI.Model.Facades.Sync
{
    /// <summary>How far the upload of a company file has got.</summary>
    public class UIUploadLocalCompanyFile
    {
        public string StatusMessage { get; set; }
        public int PercentageDone { get; set; }
        public bool UploadCompleted { get; set; }
    }
}
