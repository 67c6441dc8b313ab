/*
 * Stores activity slips on top of StoreService and numbers them. A slip number is one more than
 * the highest numeric slip number stored, written with eight digits. New slips and slips saved
 * without a number both take that number. Validate requires that the slip's activity and its
 * provider card both exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class ActivitySlipService : StoreService<IActivitySlip, ActivitySlip>, IIntActivitySlipService
    {
        public ActivitySlipService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>A new slip takes the next free slip number.</summary>
        public override IActivitySlip GetNewItem()
        {
            // The new slip is dated today. This call does not store it.
            return new ActivitySlip { SlipID = GetNextSlipId(), Date = DateTime.Today };
        }

        /// <summary>Stores each slip given; a slip that was not found (null) is passed over.</summary>
        public void UpdateItems(IEnumerable<IActivitySlip> items)
        {
            foreach (var item in items.Where(i => i != null))
            {
                UpdateItem(item);
            }
        }

        public string GetNextSlipId()
        {
            // A slip number that does not parse counts as 0, so it never raises the next number.
            var numbers = Records.Select(r => { int n; return int.TryParse(r.SlipID, out n) ? n : 0; }).ToList();
            // Example: stored numbers 00000041 and ABC give 41 + 1, written as 00000042. With no
            // slips the result is 00000001. Past eight digits, the format simply writes more
            // digits.
            return ((numbers.Count == 0 ? 0 : numbers.Max()) + 1).ToString("00000000");
        }

        /// <summary>The slips of the employee or supplier who provided the activity.</summary>
        public IEnumerable<IActivitySlip> GetActivitySlipByCardId(int cardId)
        {
            return Records.Where(r => r.ProviderCardId == cardId).Select(r => (IActivitySlip)Database.Copy(r)).ToList();
        }

        public IEnumerable<IActivitySlip> GetActivitySlipsByActivityId(int activityId)
        {
            return Records.Where(r => r.ActivityId == activityId).Select(r => (IActivitySlip)Database.Copy(r)).ToList();
        }

        /// <summary>A slip stored without a number takes the next free one.</summary>
        protected override void OnSaving(ActivitySlip record)
        {
            // Both an empty number and a null one are replaced.
            if (string.IsNullOrEmpty(record.SlipID))
            {
                record.SlipID = GetNextSlipId();
            }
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
