/*
 * Gives the company file's single payroll settings record, inserting a new default one the first
 * time none is stored, so a caller gets a record back; if several are stored, the first returned
 * is used.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The one payroll settings record of the company file, made when first asked for.</summary>
    public class PayrollSettingsService : StoreService<IPayrollSettings, PayrollSettings>, IPayrollSettingsService
    {
        public PayrollSettingsService(CompanyFileDatabase database) : base(database)
        {
        }

        public IPayrollSettings GetPayrollSettings()
        {
            var settings = GetAllItems().FirstOrDefault();
            if (settings == null)
            {
                settings = GetNewItem();
                InsertItem(settings);
            }
            return settings;
        }
    }
}
