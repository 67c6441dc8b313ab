namespace VALNEVIK.Huxley.UI.Model.Facades.OnlineBackupRestore
{
    /// <summary>A finished online restore: the company file replaced, the one restored in its place, and the company's name.</summary>
    public class OnlineRestoreDetails
    {
        public OnlineRestoreDetails(string oldCompanyFileId, string newCompanyFileId, string companyFileName)
        {
            OldCompanyFileId = oldCompanyFileId;
            NewCompanyFileId = newCompanyFileId;
            CompanyFileName = companyFileName;
        }

        public string OldCompanyFileId { get; }
        public string NewCompanyFileId { get; }
        public string CompanyFileName { get; }
    }
}
