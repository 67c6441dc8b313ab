/*
 * One row of an item's monthly totals: units and amounts bought and sold, plus cost of sales,
 * keyed by item id, year and month.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An item's bought and sold totals for one month.</summary>
    public interface IItemRegister : IAggregateRoot
    {
        int ItemId { get; set; }
        int Year { get; set; }
        /// <summary>
        /// A plain int month, unlike the MonthsOfYear enum used by CardRegisterKey.
        /// </summary>
        int Month { get; set; }
        decimal PurchaseUnits { get; set; }
        decimal PurchaseAmount { get; set; }
        decimal SoldUnits { get; set; }
        decimal SoldAmount { get; set; }
        decimal CostOfSales { get; set; }
    }
}
