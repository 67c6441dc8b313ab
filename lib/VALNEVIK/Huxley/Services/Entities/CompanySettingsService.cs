/*
 * Reads the CompanySettings record and writes it back as the file's first settings row, saving at
 * once.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores the company file's settings record.</summary>
    public class CompanySettingsService : ICompanySettingsService
    {
        private readonly CompanyFileDatabase _database;

        public CompanySettingsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICompanySettings GetSettings()
        {
            return _database.Copy(_database.Single<CompanySettings>());
        }

        public void SetSettings(ICompanySettings settings)
        {
            var table = _database.Table<CompanySettings>();
            // An empty table gets the object as its first row; otherwise row 0 is replaced. The
            // cast throws unless the argument is a CompanySettings, and the object passed in is
            // itself what the table holds.
            if (table.Count == 0)
            {
                table.Add((CompanySettings)settings);
            }
            else
            {
                table[0] = (CompanySettings)settings;
            }
            _database.Save();
        }
    }
}
