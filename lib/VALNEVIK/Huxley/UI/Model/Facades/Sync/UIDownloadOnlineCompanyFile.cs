namespace VALNEVIK.Huxley.UI.Model.Facades.Sync
{
    /// <summary>How far the download of an online company file has got.</summary>
    public class UIDownloadOnlineCompanyFile
    {
        public string StatusMessage { get; set; }
        public int PercentageDone { get; set; }
        public bool IsDownloading { get; set; }
    }
}
