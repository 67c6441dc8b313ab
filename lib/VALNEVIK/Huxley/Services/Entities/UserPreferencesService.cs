/*
 * Reads and writes the user's preferences, which are fields of the company file's single
 * CompanySettings record rather than rows per user. GetPreferences returns what _database.Copy
 * gives for that record. SetPreferences writes ten named fields back onto the record that Single
 * returns and then saves.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores the user's preferences in the company file's settings record.</summary>
    public class UserPreferencesService : IUserPreferencesService
    {
        private readonly CompanyFileDatabase _database;

        public UserPreferencesService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The file keeps one set of preferences, which every user shares; a copy, so changes are kept only through SetPreferences.</summary>
        public IUserPreferences GetPreferences(int userId)
        {
            // userId is not used, so every id gets the same answer.
            return _database.Copy(_database.Single<CompanySettings>());
        }

        public void SetPreferences(IUserPreferences preferences)
        {
            // Only the ten fields below are assigned. Every other CompanySettings field keeps its
            // stored value, so a preferences object cannot change any other setting.
            var settings = _database.Single<CompanySettings>();
            settings.SearchAccountsByName = preferences.SearchAccountsByName;
            settings.SearchCustomersById = preferences.SearchCustomersById;
            settings.SearchItemsByName = preferences.SearchItemsByName;
            settings.IncludeItemsonTimeBillingInvoices = preferences.IncludeItemsonTimeBillingInvoices;
            settings.PromptForDataBackupOnClose = preferences.PromptForDataBackupOnClose;
            settings.DefaultChequeAlreadyPrinted = preferences.DefaultChequeAlreadyPrinted;
            settings.PromptForOldTaxTables = preferences.PromptForOldTaxTables;
            settings.ApplyPaymentsToOldestBill = preferences.ApplyPaymentsToOldestBill;
            settings.ShowSupplierInvoiceNumberInPayments = preferences.ShowSupplierInvoiceNumberInPayments;
            settings.ShowFieldHelp = preferences.ShowFieldHelp;
            _database.Save();
        }
    }
}
