namespace VALNEVIK.Huxley.UI.Model.Facades.Sync
{
    /// <summary>How far checking a company file in has got.</summary>
    public class CheckInCompanyFile
    {
        public int TotalProgress { get; set; }
        public int CurrentProgress { get; set; }
        public string ProgressDescription { get; set; }
    }
}
