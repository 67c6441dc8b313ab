using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A customer's credit (a return or discount) applied to their open invoices and orders.</summary>
    public interface ISettleSaleReturnEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        /// <summary>The sale holding the credit.</summary>
        int SaleEventId { get; set; }
        IDictionary<string, PropertyObject> Properties { get; }
        IList<ISettleSaleReturnEventLineBase> Lines { get; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
        int? ForeignCurrencyId { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
    }
}
