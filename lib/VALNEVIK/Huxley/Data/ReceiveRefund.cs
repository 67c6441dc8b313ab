/*
 * A refund received against one purchase event. It holds reference, date, memo, account, card,
 * category, refund lines and banking details, plus foreign currency with both the current and the
 * original debit exchange rates.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class ReceiveRefund : IReceiveRefundEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int? AccountId { get; set; }
        public int? CardId { get; set; }
        public int? CategoryId { get; set; }
        public int PurchaseEventId { get; set; }
        /// <summary>
        /// Lines starts empty and PaymentBankingDetails as a new CardPaymentDetails, so neither is
        /// null on a new refund.
        /// </summary>
        public IList<IReceiveRefundForPurchaseEventLine> Lines { get; set; } = new List<IReceiveRefundForPurchaseEventLine>();
        public IPaymentDetails PaymentBankingDetails { get; set; } = new CardPaymentDetails();
        public int? ForeignCurrencyId { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        public decimal? OriginalDebitCurrencyExchangeRate { get; set; }
    }
}
