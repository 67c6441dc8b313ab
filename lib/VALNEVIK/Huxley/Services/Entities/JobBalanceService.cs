/*
 * Stores jobs' opening balances and checks each balance's job and account on save.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The jobs' opening balances, one for each job and account.</summary>
    public class JobBalanceService : StoreService<IJobBalance, JobBalance>, IIntJobBalanceService
    {
        public JobBalanceService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IJobBalance item)
        {
            // Both checks always run, so one balance can get two errors at once.
            if (!Database.Table<Job>().Any(j => j.Id == item.JobId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJobBalance.JobId), "The job no longer exists.");
            }
            // A missing account and a header account fail the same way; only an existing detail
            // account passes.
            if (!Database.Table<Account>().Any(a => a.Id == item.AccountId && !a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJobBalance.AccountId), "A job balance needs a detail account.");
            }
        }
    }
}
