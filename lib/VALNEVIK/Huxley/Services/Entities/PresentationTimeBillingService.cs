/*
 * Groups the chargeable activity slips that still have an amount left to bill by customer, for the
 * time billing screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads the time billing rows of the time billing screens.</summary>
    public class PresentationTimeBillingService : IPresentationTimeBillingService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationTimeBillingService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The customers with slips of chargeable activities left to bill (value and adjustment less what is billed), by name, with those slips' units and value at their rates.</summary>
        public IEnumerable<IActivitySlipSummary> GetCustomerSummary()
        {
            var chargeable = _database.Table<Activity>().Where(a => a.IsChargeable).Select(a => a.Id).ToList();
            var cards = _database.Table<Card>();
            // The billed lines are loaded once, and each slip then sums only the lines carrying
            // its own id.
            var billed = _database.Table<ActivitySlipTransaction>().SelectMany(t => t.TransactionLines).ToList();
            return _database.Table<ActivitySlip>()
                .Where(s => s.CardId.HasValue && chargeable.Contains(s.ActivityId)
                            && Math.Round(s.UnitCount * s.Rate, 2) + s.AdjustmentAmount - billed.Where(l => l.ActivitySlipId == s.Id).Sum(l => l.Amount) != 0)
                .GroupBy(s => s.CardId.Value)
                .Select(g =>
                {
                    // A slip whose card is not found still gives a row with a null name, which
                    // sorts ahead of every named customer.
                    var card = cards.FirstOrDefault(c => c.Id == g.Key);
                    return (IActivitySlipSummary)new ActivitySlipCustomerSummary
                    {
                        // Units and Amount total each remaining slip in full, unrounded and
                        // without adjustments or billed amounts, so Amount can differ from what is
                        // left to bill.
                        Id = g.Key,
                        CustomerId = g.Key,
                        CustomerName = card == null ? null : ((ICardSummary)card).CardName,
                        Units = g.Sum(s => s.UnitCount),
                        Amount = g.Sum(s => s.UnitCount * s.Rate)
                    };
                })
                .OrderBy(s => s.CustomerName).ToList();
        }
    }
}
