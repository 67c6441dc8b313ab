/*
 * Stores time billing activities on top of StoreService. The lookup by identifier and the default
 * rate both read the stored records, and the rate of an activity that is not found is 0. Validate
 * requires a name and an activity ID that no other activity uses.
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
    public class ActivityService : StoreService<IActivity, Activity>, IIntActivityService
    {
        public ActivityService(CompanyFileDatabase database) : base(database)
        {
        }

        public IActivity GetActivityByIdentifier(string identifier)
        {
            // Identifiers are compared exactly, so case and spaces must match.
            return Database.Copy(Records.FirstOrDefault(r => r.Identifier == identifier));
        }

        /// <summary>The rate a slip of the activity starts with: the activity's own rate, none for an unknown activity.</summary>
        public decimal GetDefaultRate(int activityId, int cardId, int customerId)
        {
            return Records.FirstOrDefault(r => r.Id == activityId)?.Rate ?? 0m;
        }

        protected override IEnumerable<IValidationResult> Validate(IActivity item)
        {
            if (string.IsNullOrWhiteSpace(item.Identifier))
            {
                yield return new ValidationResult(Severity.Error, nameof(IActivity.Identifier), "An activity needs an activity ID.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.Identifier == item.Identifier))
            {
                // Records with the item's own Id are skipped, so saving an activity again does not
                // clash with itself.
                yield return new ValidationResult(Severity.Error, nameof(IActivity.Identifier), "Another activity has this activity ID.");
            }
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(IActivity.Name), "An activity needs a name.");
            }
        }
    }
}
