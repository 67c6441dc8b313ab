/*
 * A customer payment event holding reference, date, memo, account, card, category and a
 * tax-inclusive flag. It also carries the amount in local and foreign currency with its exchange
 * rate, banking details, receipt status, transaction Uid, and the lines that apply the payment.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class ReceivePaymentEvent : IReceivePaymentEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int? AccountId { get; set; }
        public int? CardId { get; set; }
        public int? CategoryId { get; set; }
        public bool IsTaxInclusive { get; set; }
        /// <summary>
        /// Amount starts as a new MutableAmount and Lines as an empty list, so neither is null on a
        /// new event. PaymentBankingDetails has no default and starts null.
        /// </summary>
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public decimal? AmountForeign { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        public IPaymentDetails PaymentBankingDetails { get; set; }
        public DocumentAction ReceiptStatus { get; set; }
        public Guid? TransactionUID { get; set; }
        public IList<IReceivePaymentEventLineBase> Lines { get; set; } = new List<IReceivePaymentEventLineBase>();
    }
}
