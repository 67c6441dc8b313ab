/*
 * Reads and replaces the company preferences, which live in the same CompanySettings record that
 * other services read, as ICompanyPreferences.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The company's preferences: a copy of the file's settings record out, the whole record back in.</summary>
    public class CompanyPreferencesService : ICompanyPreferencesService
    {
        private readonly CompanyFileDatabase _database;

        public CompanyPreferencesService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICompanyPreferences GetPreferences()
        {
            return _database.Copy(_database.Single<CompanySettings>());
        }

        public void SetPreferences(ICompanyPreferences preferences)
        {
            var table = _database.Table<CompanySettings>();
            _database.Single<CompanySettings>();
            // The cast throws unless the preferences are a CompanySettings. The whole first row is
            // replaced, so every setting on that record comes from the argument, not just the
            // preference values.
            table[0] = _database.Copy((CompanySettings)preferences);
            _database.Save();
        }
    }
}
