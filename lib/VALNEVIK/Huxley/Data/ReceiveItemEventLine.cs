/*
 * A line of a receive-items event tied to a purchase order item line. It holds the item, location,
 * account, job and unit count, plus amounts in local and optional foreign currency.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class ReceiveItemEventLine : IReceiveItemEventLine
    {
        public int PurchaseOrderItemLineId { get; set; }
        public string Description { get; set; }
        public int? ItemId { get; set; }
        public int? LocationId { get; set; }
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        public decimal UnitCount { get; set; }
        public decimal Amount { get; set; }
        public decimal? AmountForeign { get; set; }
        public decimal UnitAmount { get; set; }
        public decimal? UnitAmountForeign { get; set; }
        /// <summary>
        /// The interface sees Amount through a new MutableAmount built on each access, which reads
        /// and writes the decimal property; it is kept out of JSON.
        /// </summary>
        [JsonIgnore]
        MutableAmount IReceiveItemEventLine.Amount => new MutableAmount(() => Amount, v => Amount = v);
        /// <summary>
        /// UnitAmount is exposed the same way, so changes made through the interface land on the
        /// UnitAmount property.
        /// </summary>
        [JsonIgnore]
        MutableAmount IReceiveItemEventLine.UnitAmount => new MutableAmount(() => UnitAmount, v => UnitAmount = v);
    }
}
