using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService
{
    /// <summary>Work on a company file as a whole.</summary>
    public interface ICompanyFileServiceHelper : IServiceBase
    {
        void UpgradeCompanyFile(string companyFilePath, string userName, string password);
    }
}
