/*
 * Stores report batches and their lines, checking before each save that a batch has a name no
 * other batch uses.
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
    public class ReportBatchService : StoreService<IReportBatch, ReportBatch>, IReportBatchService
    {
        public ReportBatchService(CompanyFileDatabase database) : base(database)
        {
        }

        public IReportBatchLine GetNewReportBatchLine()
        {
            // A blank line for callers to fill and add to a batch.
            return new ReportBatchLine();
        }

        protected override IEnumerable<IValidationResult> Validate(IReportBatch item)
        {
            if (string.IsNullOrWhiteSpace(item.BatchName))
            {
                yield return new ValidationResult(Severity.Error, nameof(IReportBatch.BatchName), "A report batch needs a name.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.BatchName == item.BatchName))
            {
                // Names are compared exactly, case and spaces included, so Monthly and monthly may
                // both exist; the batch itself is skipped by Id.
                yield return new ValidationResult(Severity.Error, nameof(IReportBatch.BatchName), "Another report batch has this name.");
            }
        }
    }
}
