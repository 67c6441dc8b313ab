using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class ActivitySlipService : StoreService<IActivitySlip, ActivitySlip>, IActivitySlipService
    {
        public ActivitySlipService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>A new slip takes the next free slip number.</summary>
        public override IActivitySlip GetNewItem()
        {
            var numbers = Records.Select(r => { int n; return int.TryParse(r.SlipID, out n) ? n : 0; }).ToList();
            return new ActivitySlip { SlipID = ((numbers.Count == 0 ? 0 : numbers.Max()) + 1).ToString("00000000") };
        }

        protected override IEnumerable<IValidationResult> Validate(IActivitySlip item)
        {
            if (!Database.Table<Activity>().Any(a => a.Id == item.ActivityId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IActivitySlip.ActivityId), "An activity slip needs an activity.");
            }
            if (!Database.Table<Card>().Any(c => c.Id == item.ProviderCardId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IActivitySlip.ProviderCardId), "An activity slip needs the employee or supplier who provided the activity.");
            }
        }
    }
}
