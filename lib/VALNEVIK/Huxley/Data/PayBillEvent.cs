/*
 * A bill payment event: header data for the paying account, card and amount, optional foreign
 * currency figures, remittance text and NZ banking references. Its lines are typed by their shared
 * base interface.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class PayBillEvent : IPayBillEvent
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
        /// Starts as a fresh MutableAmount, never null on construction.
        /// </summary>
        public MutableAmount Amount { get; set; } = new MutableAmount();
        /// <summary>
        /// These foreign currency figures are nullable, so a payment may carry none of them.
        /// </summary>
        public decimal? AmountForeign { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        public string Address { get; set; }
        public string StatementText { get; set; }
        public string ReferenceNZ { get; set; }
        public string ParticularsNZ { get; set; }
        public string CodeNZ { get; set; }
        public bool ChequeAlreadyPrinted { get; set; }
        public DocumentAction RemittanceStatus { get; set; }
        /// <summary>
        /// Nullable, so an event may have no UID yet.
        /// </summary>
        public Guid? UID { get; set; }
        public IList<IPayBillEventLineBase> Lines { get; set; } = new List<IPayBillEventLineBase>();
    }
}
