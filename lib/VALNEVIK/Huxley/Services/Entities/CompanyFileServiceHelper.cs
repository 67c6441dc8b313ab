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
        private readonly CompanyFileDatabase _database;

        public CompanyFileServiceHelper(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The user signed in to that file in this program, by id; nobody when the file is not the one open here.</summary>
        public System.Collections.Generic.IDictionary<string, string> GetUsersLoggedOn(string companyFilePath)
        {
            var users = new System.Collections.Generic.Dictionary<string, string>();
            if (_database?.CurrentUser != null && string.Equals(Path.GetFullPath(_database.FilePath), Path.GetFullPath(companyFilePath), System.StringComparison.OrdinalIgnoreCase))
            {
                users[_database.CurrentUser.Id.ToString()] = _database.CurrentUser.UserName;
            }
            return users;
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
