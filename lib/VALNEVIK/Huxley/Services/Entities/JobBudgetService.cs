/*
 * Stores jobs' budgets and checks each budget's job, account and amount on save.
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
    /// <summary>The jobs' budgets, one for each job and account.</summary>
    public class JobBudgetService : StoreService<IJobBudget, JobBudget>, IIntJobBudgetService
    {
        public JobBudgetService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IJobBudget item)
        {
            // Each check runs on its own, so one budget can collect several errors at once.
            if (!Database.Table<Job>().Any(j => j.Id == item.JobId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJobBudget.JobId), "The job no longer exists.");
            }
            // A missing account and a header account give the same message.
            if (!Database.Table<Account>().Any(a => a.Id == item.AccountId && !a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJobBudget.AccountId), "A job budget needs a detail account.");
            }
            // Zero passes; only amounts below zero are refused.
            if (item.Budget < 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(IJobBudget.Budget), "A budget cannot be negative.");
            }
        }
    }
}
