/*
 * Holds a cash receipt event. It has a date, memo, account, card and category, a local amount and
 * an optional foreign amount, banking details, a receipt status, a list of lines and two further
 * flags.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class CashReceipt : ICashReceiptEvent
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
        public decimal ReceivedAmount { get; set; }
        /// <summary>
        /// The foreign amount, currency and rate are nullable and are not tied to ReceivedAmount
        /// here.
        /// </summary>
        public decimal? ReceivedAmountForeign { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        /// <summary>
        /// Unlike the lines, this starts as null, so a new receipt has no banking details until
        /// some are assigned.
        /// </summary>
        public IPaymentDetails PaymentBankingDetails { get; set; }
        public DocumentAction ReceiptStatus { get; set; }
        public Guid? UID { get; set; }
        public IList<ICashReceiptEventLineBase> Lines { get; set; } = new List<ICashReceiptEventLineBase>();
        public bool DateOccurredIs13Period { get; set; }
        public bool IsReversal { get; set; }
    }
}
