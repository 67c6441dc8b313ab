/*
 * Stores activity slip billings on top of StoreService. GetNewLine fills a billing line with the
 * slip's stored activity, job, date, notes and rate, plus the amount and units passed in. Validate
 * checks each line against the units of its slip already billed on other stored transactions.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Activity slips billed on invoices; a slip cannot be billed for more units than it has.</summary>
    public class ActivitySlipTransactionService : StoreService<IActivitySlipTransaction, ActivitySlipTransaction>, IActivitySlipTransactionService
    {
        public ActivitySlipTransactionService(CompanyFileDatabase database) : base(database)
        {
        }

        public IActivitySlipTransactionLine GetNewLine(int activitySlipId, decimal billInDollar, decimal billInUnits)
        {
            // For an unknown slip id, the line gets activity 0, no job, the default date, no notes
            // and a rate of 0.
            var slip = Database.Table<ActivitySlip>().FirstOrDefault(s => s.Id == activitySlipId);
            return new ActivitySlipTransactionLine
            {
                ActivitySlipId = activitySlipId,
                ActivityId = slip?.ActivityId ?? 0,
                JobId = slip?.JobId,
                ActivitySlipDate = slip?.Date ?? default(System.DateTime),
                Notes = slip?.Notes,
                Rate = slip?.Rate ?? 0,
                Units = billInUnits,
                Amount = billInDollar
            };
        }

        protected override IEnumerable<IValidationResult> Validate(IActivitySlipTransaction item)
        {
            var slips = Database.Table<ActivitySlip>();
            // The transaction's own stored lines are excluded by Id, so saving it again does not
            // count its earlier billing twice.
            var billed = Records.Where(r => r.Id != item.Id).SelectMany(r => r.TransactionLines).ToList();
            foreach (var line in item.Lines)
            {
                var slip = slips.FirstOrDefault(s => s.Id == line.ActivitySlipId);
                if (slip == null)
                {
                    yield return new ValidationResult(Severity.Error, "Lines", "A billed activity slip no longer exists.");
                }
                else if (billed.Where(b => b.ActivitySlipId == slip.Id).Sum(b => b.Units) + line.Units > slip.UnitCount)
                {
                    // Example: a slip of 10 units with 6 already billed elsewhere accepts a line
                    // of 4. A line of 5 brings the total to 11 and ends up here.
                    yield return new ValidationResult(Severity.Error, "Lines", "Activity slip " + slip.SlipID + " is billed for more units than it has.");
                }
            }
        }
    }
}
