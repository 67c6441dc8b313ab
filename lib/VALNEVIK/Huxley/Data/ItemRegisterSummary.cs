/*
 * One dated row of an item's register listing, naming the item, its reference and its memo.
 * Quantity, amount, on-hand and current value are all nullable, so a row may leave any of them
 * empty.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemRegisterSummary : IItemRegisterSummary
    {
        public DateTime Date { get; set; }
        public int ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public string Reference { get; set; }
        public string Memo { get; set; }
        public double? Quantity { get; set; }
        public decimal? Amount { get; set; }
        public double? OnHand { get; set; }
        public decimal? CurrentValue { get; set; }
    }
}
