using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Money received back from a supplier into an account for the debit left on a bill (a return).</summary>
    public interface IReceiveRefundEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        /// <summary>The account the money goes into.</summary>
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        /// <summary>The bill holding the debit.</summary>
        int PurchaseEventId { get; set; }
        IList<IReceiveRefundForPurchaseEventLine> Lines { get; }
        IPaymentDetails PaymentBankingDetails { get; set; }
        int? ForeignCurrencyId { get; set; }
        string ForeignCurrencyCode { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        decimal? OriginalDebitCurrencyExchangeRate { get; set; }
    }
}
