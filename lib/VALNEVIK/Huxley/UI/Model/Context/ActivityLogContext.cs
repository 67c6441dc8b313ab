/*
 * Builds the activity log: the slips in a date range, optionally for one provider, as rows that
 * name their activity and customer and are priced at units times rate. Activity and card names are
 * read once into lookups before the slips are filtered, so each row resolves its names without
 * another query.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the activity log: reads the activity slips of a date range.</summary>
    public class ActivityLogContext : UIContext
    {
        public ActivityLogContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ActivityLogContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The slips dated in the range, oldest first, of one provider, or of every provider when the id is 0.</summary>
        public ActivityLogContainer GetActivityLogContainer(int providerCardId, DateTime fromDate, DateTime toDate)
        {
            // Activity names by id; a slip whose activity is not found gets a null activity name.
            var activities = Database.Table<Activity>().ToDictionary(a => a.Id, a => a.Name);
            // A customer is named by the card's company name, falling back to the card's name; a
            // slip with no card, or an unknown card, gets a null customer name.
            var cards = Database.Table<Card>().ToDictionary(c => c.Id, c => c.CompanyName ?? c.Name);
            // Both ends of the range are inclusive and are compared as full DateTime values. Slips
            // with the same date are ordered by id, so the order is stable.
            var rows = Database.Table<ActivitySlip>()
                .Where(s => (providerCardId == 0 || s.ProviderCardId == providerCardId) && s.Date >= fromDate && s.Date <= toDate)
                .OrderBy(s => s.Date).ThenBy(s => s.Id)
                .Select(s => (IActivityLogSummary)new ActivityLogSummary
                {
                    // Amount is worked out rather than read: 2.5 units at a rate of 80 give 200.
                    Id = s.Id,
                    SlipID = s.SlipID,
                    Date = s.Date,
                    ActivityName = activities.ContainsKey(s.ActivityId) ? activities[s.ActivityId] : null,
                    CustomerName = s.CardId.HasValue && cards.ContainsKey(s.CardId.Value) ? cards[s.CardId.Value] : null,
                    UnitCount = s.UnitCount,
                    Rate = s.Rate,
                    Amount = s.UnitCount * s.Rate,
                    Notes = s.Notes
                })
                .ToList();
            return new ActivityLogContainer(rows);
        }
    }
}
