using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Items of an order received from the supplier before the bill.</summary>
    public interface IReceiveItemEvent : IBusinessEventBase
    {
        int PurchaseOrderId { get; set; }
        new DateTime DateOccurred { get; set; }
        new string Memo { get; set; }
        /// <summary>The clearing account credited with what is received.</summary>
        int? AccountId { get; set; }
        int? ForeignCurrencyId { get; set; }
        string ForeignCurrencyCode { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        IList<IReceiveItemEventLine> Lines { get; }
    }
}
