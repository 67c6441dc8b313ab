using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.Events
{
    /// <summary>Money paid back to a customer out of a bank account for the credit left on an overpaid sale.</summary>
    public interface IPayRefundEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        IList<IPayRefundEventLine> Lines { get; }
        DocumentAction RemittanceStatus { get; set; }
        bool ChequeAlreadyPrinted { get; set; }
        string Address { get; set; }
        bool IsReversal { get; set; }
        int? ForeignCurrencyId { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        decimal? OriginalCreditCurrencyExchangeRate { get; set; }
    }
}
