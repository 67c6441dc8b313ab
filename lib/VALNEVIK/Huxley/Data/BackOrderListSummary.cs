/*
 * One back-order list row for an item and optional location, with the quantity and the action to
 * take. Sell and buy ratios start at 1.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BackOrderListSummary : IBackOrderListSummary
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public int? LocationId { get; set; }
        public decimal Quantity { get; set; }
        public decimal SellRatio { get; set; } = 1;
        public decimal BuyRatio { get; set; } = 1;
        public BackOrderListAction Action { get; set; }
    }
}
