using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// Items of an order received before its bill: the units of each item line received, in stock
    /// from then on, their value debited to the lines' accounts and the order's freight to its
    /// account, against the clearing account credited until the bill.
    /// </summary>
    public class ReceiveItemEvent : IReceiveItemEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int PurchaseOrderId { get; set; }
        public int? AccountId { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        /// <summary>The order's freight before tax, taken in with the items.</summary>
        public decimal Freight { get; set; }
        public int? FreightAccountId { get; set; }
        public List<IReceiveItemEventLine> Lines { get; set; } = new List<IReceiveItemEventLine>();
        [JsonIgnore]
        IList<IReceiveItemEventLine> IReceiveItemEvent.Lines => Lines;
    }
}
