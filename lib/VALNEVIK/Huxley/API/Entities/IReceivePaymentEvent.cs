/*
 * Contract for a customer payment: the date, the card, the depositing account, the amount in local
 * and optional foreign currency with its code and rate, banking details, receipt status and the
 * lines that apply it to invoices and orders.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A payment received from a customer, applied over its open invoices and orders.</summary>
    public interface IReceivePaymentEvent : IBusinessEventBase
    {
        /// <summary>
        /// new hides the base EventId to add a setter.
        /// </summary>
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        /// <summary>The account the money goes into.</summary>
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        bool IsTaxInclusive { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
        int? ForeignCurrencyId { get; set; }
        string ForeignCurrencyCode { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        IPaymentDetails PaymentBankingDetails { get; set; }
        DocumentAction ReceiptStatus { get; set; }
        /// <summary>
        /// Named TransactionUID here, where the cash events use UID.
        /// </summary>
        Guid? TransactionUID { get; set; }
        /// <summary>
        /// Get-only, unlike ICashReceiptEvent.Lines, which can be replaced.
        /// </summary>
        IList<IReceivePaymentEventLineBase> Lines { get; }
    }
}
