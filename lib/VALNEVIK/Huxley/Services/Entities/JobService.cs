/*
 * Stores jobs arranged under header jobs, checking numbers, parents and customer cards on save. It
 * refuses to delete a job that still has jobs under it, and it lists detail jobs or a customer's
 * jobs.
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
    public class JobService : StoreService<IJob, Job>, IJobService
    {
        public JobService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The jobs that transactions can be assigned to: every job that is not a header.</summary>
        public IEnumerable<IJob> GetDetailJobs()
        {
            return Records.Where(r => !r.IsHeader).Select(Database.Copy).ToList();
        }

        protected override IEnumerable<IValidationResult> Validate(IJob item)
        {
            // A number made only of spaces counts as missing. Uniqueness is checked only for a
            // present number and skips the job's own record by id.
            if (string.IsNullOrWhiteSpace(item.Identifier))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJob.Identifier), "A job number is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.Identifier == item.Identifier))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJob.Identifier), "This job number is already used.");
            }
            // A parent must be a different stored job that is a header. Naming the job itself, a
            // missing job or a detail job all give this error, while having no parent passes.
            if (item.ParentJobId.HasValue && (item.ParentJobId == item.Id || !Records.Any(r => r.Id == item.ParentJobId && r.IsHeader)))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJob.ParentJobId), "The header job does not exist.");
            }
            // Checked only when a customer card is set; a card id that matches no stored card
            // fails.
            if (item.CustomerCardId.HasValue && Database.Table<Card>().All(c => c.Id != item.CustomerCardId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJob.CustomerCardId), "The customer card does not exist.");
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(IJob item)
        {
            // Any job that names this one as its parent blocks the delete, so the jobs under it
            // must be reassigned or deleted first.
            if (Records.Any(r => r.ParentJobId == item.Id))
            {
                yield return new ValidationResult(Severity.Error, nameof(IJob.Identifier), "A job that has detail jobs under it cannot be deleted.");
            }
        }

        public IEnumerable<IJob> GetJobsByCard(int cardId)
        {
            // Jobs with no customer card never match.
            return Records.Where(j => j.CustomerCardId == cardId).Select(j => (IJob)Database.Copy(j)).ToList();
        }
    }
}
