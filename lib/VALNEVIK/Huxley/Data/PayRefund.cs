/*
 * A refund payment event: its date, account, card and category, lines each tied to a sale event,
 * remittance and cheque state, an address, a reversal flag, and optional currency rates.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class PayRefund : IPayRefundEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int? AccountId { get; set; }
        public int? CardId { get; set; }
        public int? CategoryId { get; set; }
        public IList<IPayRefundEventLine> Lines { get; set; } = new List<IPayRefundEventLine>();
        public DocumentAction RemittanceStatus { get; set; }
        public bool ChequeAlreadyPrinted { get; set; }
        public string Address { get; set; }
        public bool IsReversal { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        /// <summary>
        /// Kept beside CurrencyExchangeRate so that both the current rate and the original credit
        /// rate are at hand. Either may be null.
        /// </summary>
        public decimal? OriginalCreditCurrencyExchangeRate { get; set; }
    }
}
