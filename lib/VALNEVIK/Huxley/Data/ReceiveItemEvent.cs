using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>Items of an order received before its bill: the units of each item line received, in stock from then on.</summary>
    public class ReceiveItemEvent : IReceiveItemEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int PurchaseOrderId { get; set; }
        public List<ReceiveItemEventLine> Lines { get; set; } = new List<ReceiveItemEventLine>();
        [JsonIgnore]
        IList<IReceiveItemEventLine> IReceiveItemEvent.Lines => Lines.Cast<IReceiveItemEventLine>().ToList();
    }
}
