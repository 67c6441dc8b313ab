/*
 * Contract for a receive-money transaction: the depositing account, the payer card, the amount in
 * local and optional foreign currency, banking details, receipt delivery status and the allocation
 * lines.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Money received into an account (receive money), allocated over lines to other accounts.</summary>
    public interface ICashReceiptEvent : IBusinessEventBase
    {
        /// <summary>
        /// Hides the base EventId with new to add a setter.
        /// </summary>
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        bool IsTaxInclusive { get; set; }
        decimal ReceivedAmount { get; set; }
        decimal? ReceivedAmountForeign { get; set; }
        int? ForeignCurrencyId { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        IPaymentDetails PaymentBankingDetails { get; set; }
        DocumentAction ReceiptStatus { get; set; }
        Guid? UID { get; set; }
        /// <summary>
        /// Settable as a whole list, unlike IReceivePaymentEvent.Lines, which has only a getter.
        /// </summary>
        IList<ICashReceiptEventLineBase> Lines { get; set; }
        bool DateOccurredIs13Period { get; }
        bool IsReversal { get; set; }
    }
}
