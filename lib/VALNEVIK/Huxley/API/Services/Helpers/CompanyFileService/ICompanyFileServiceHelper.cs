/*
 * Works on a company file given by its path: checks whether the SQLCE4 upgrade is needed, maps
 * logged-on users, and upgrades with a user's credentials.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService
{
    public interface ICompanyFileServiceHelper : IServiceBase
    {
        bool IsUpgradeToSQLCE4Required(string companyFilePath);
        System.Collections.Generic.IDictionary<string, string> GetUsersLoggedOn(string companyFilePath);
        void UpgradeCompanyFile(string companyFilePath, string userName, string password);
    }
}
