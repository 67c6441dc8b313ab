/*
 * One row for setting an item's selling price, showing its number, name, selling unit, current
 * sell price, and average and last cost, either of which may be null.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class SetItemPriceSummary : ISetItemPriceSummary
    {
        public int Id { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public string SellingUnitOfMeasure { get; set; }
        public decimal? AvgCost { get; set; }
        public decimal? LastCost { get; set; }
        public decimal SellPrice { get; set; }
    }
}
