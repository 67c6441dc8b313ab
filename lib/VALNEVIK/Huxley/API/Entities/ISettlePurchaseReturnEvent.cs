using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A supplier's debit (a return or discount, a bill with a negative balance) applied to their open bills and orders.</summary>
    public interface ISettlePurchaseReturnEvent : IBusinessEventBase
    {
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        /// <summary>The bill holding the debit.</summary>
        int PurchaseEventId { get; set; }
        IDictionary<string, PropertyObject> Properties { get; }
        IList<ISettlePurchaseReturnEventLineBase> Lines { get; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
        Guid? UID { get; }
        int? ForeignCurrencyId { get; set; }
        string ForeignCurrencyCode { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        bool IsForeignPayment { get; }
    }
}
