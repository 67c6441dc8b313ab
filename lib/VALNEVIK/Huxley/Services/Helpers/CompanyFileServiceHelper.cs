using VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.Helpers
{
    public class CompanyFileServiceHelper : ICompanyFileServiceHelper
    {
        public CompanyFileServiceHelper(CompanyFileDatabase database)
        {
        }

        /// <summary>
        /// Only a user of the file may upgrade it; the file is then written again in this version's
        /// form.
        /// </summary>
        public void UpgradeCompanyFile(string companyFilePath, string userName, string password)
        {
            var database = CompanyFileDatabase.Open(companyFilePath);
            new UserService(database).Login(userName, password);
            database.Save();
        }
    }
}
