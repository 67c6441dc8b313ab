using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseOrder : IPurchaseBase
    {
        IList<IPurchaseOrderLine> Lines { get; }
        decimal? CurrencyExchangeRate { get; set; }
        /// <summary>The order made of what was still to come when items were received on this one.</summary>
        int? BackOrderedEventId { get; set; }
        /// <summary>Open until items are received on it, partly received, then received in full.</summary>
        PurchaseOrderStatus Status { get; }
        decimal TotalAmount { get; }
        int? AccountId { get; set; }
        /// <summary>The deposits paid on the order.</summary>
        MutableAmount PaidToDate { get; }
        decimal PaidToDateForeign { get; }
    }
}
