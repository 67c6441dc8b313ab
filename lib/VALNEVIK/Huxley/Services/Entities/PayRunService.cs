/*
 * Keeps pay run records through the generic store, overriding only its deletion hook, so that no
 * payroll settings row keeps the id of a removed pay run.
 */
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.PayrollAU;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The pay runs being processed; deleting the active one leaves the payroll settings without it.</summary>
    public class PayRunService : StoreService<IPayRun, PayRun>, IPayRunService
    {
        public PayRunService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override void OnDeleting(PayRun record)
        {
            foreach (var settings in Database.Table<PayrollSettings>())
            {
                // Every settings row is checked, not just the first, and only rows that point at
                // this record are cleared.
                if (settings.ActivePayRunId == record.Id)
                {
                    settings.ActivePayRunId = null;
                }
            }
        }
    }
}
