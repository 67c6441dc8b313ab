using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A line of a quote, order or invoice: an item sold (quantity times unit price) or a service
    /// or other amount, credited to an income account, with its tax code.
    /// </summary>
    public class SaleLine : ISaleEventLine
    {
        public string Description { get; set; }
        public int? ItemId { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
        public int? AccountId { get; set; }
        public int? TaxCodeId { get; set; }
        public decimal TaxAmount { get; set; }
        public int? JobId { get; set; }
        [JsonIgnore]
        MutableAmount ISaleEventLine.Amount => new MutableAmount(() => Amount, v => Amount = v);
    }
}
