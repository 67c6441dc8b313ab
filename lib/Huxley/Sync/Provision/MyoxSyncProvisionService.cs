using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace Huxley.Sync.Provision
{
    /// <summary>The local copy of an online company file, kept as one company file on disk.</summary>
    public class MyoxSyncProvisionService : ISyncClientProvisionService
    {
        private readonly string _filePath;

        public MyoxSyncProvisionService(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>The copy is checked in: it stays read-only until it is checked out again.</summary>
        public void MarkAsCheckedInOutReadOnly()
        {
            var database = CompanyFileDatabase.Open(_filePath);
            database.Single<CompanySettings>().CheckedInOutReadOnly = true;
            database.Save();
        }
    }
}
