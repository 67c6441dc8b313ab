/*
 * A purchase order built on Purchase that adds a foreign paid-to-date amount, an exchange rate and
 * a back order link, and derives its status from what its lines have received.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An order placed with the supplier, posted only when the items are received as a bill.</summary>
    public class PurchaseOrder : Purchase, IPurchaseOrder
    {
        /// <summary>
        /// Writes through PaidToDate update the inherited AmountPaid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public MutableAmount PaidToDate => new MutableAmount(() => AmountPaid, v => AmountPaid = v);
        public decimal PaidToDateForeign { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        IList<IPurchaseOrderLine> IPurchaseOrder.Lines => new PurchaseLineView<IPurchaseOrderLine>(Lines);
        public decimal? CurrencyExchangeRate { get; set; }
        public int? BackOrderedEventId { get; set; }
        /// <summary>
        /// Open when no line has received anything, which includes an order with no lines. Received
        /// when every line has received its full quantity, otherwise Partial. Example: quantities 5
        /// and 3 with 5 and 1 received give Partial.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public PurchaseOrderStatus Status => !Lines.Any(l => l.Received != 0) ? PurchaseOrderStatus.Open : Lines.All(l => l.Received >= l.Quantity) ? PurchaseOrderStatus.Received : PurchaseOrderStatus.Partial;
    }
}
