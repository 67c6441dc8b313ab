using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Checks on company files before they are opened.</summary>
    public class CompanyFileServiceHelper : ICompanyFileServiceHelper
    {
        public CompanyFileServiceHelper(CompanyFileDatabase database)
        {
        }

        /// <summary>A file of an older format (not this program's JSON company file) must be upgraded before use.</summary>
        public bool IsUpgradeToSQLCE4Required(string companyFilePath)
        {
            try
            {
                JObject.Parse(File.ReadAllText(companyFilePath));
                return false;
            }
            catch (JsonReaderException)
            {
                return true;
            }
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
