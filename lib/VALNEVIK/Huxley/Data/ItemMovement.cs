using System;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A change to an item's quantity on hand and inventory value, posted by each transaction that
    /// moves stock (purchases, sales, adjustments, builds); the item register lists them.
    /// </summary>
    public class ItemMovement
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        /// <summary>The location the stock moved at; none means the primary location.</summary>
        public int? LocationId { get; set; }
        public DateTime Date { get; set; }
        public string Reference { get; set; }
        public string Memo { get; set; }
        public double Quantity { get; set; }
        public decimal Amount { get; set; }
    }
}
