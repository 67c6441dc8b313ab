/*
 * Settling a sale return against the invoice named by SaleEventId, with lines that can each target
 * an invoice or an order. Amount and Lines are stored separately, and nothing here keeps them
 * equal. Unlike the purchase side, it carries no UID or currency code.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class SettleSaleReturn : ISettleSaleReturnEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int? AccountId { get; set; }
        public int? CardId { get; set; }
        public int? CategoryId { get; set; }
        public int SaleEventId { get; set; }
        public IDictionary<string, PropertyObject> Properties { get; set; } = new Dictionary<string, PropertyObject>();
        public IList<ISettleSaleReturnEventLineBase> Lines { get; set; } = new List<ISettleSaleReturnEventLineBase>();
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public decimal? AmountForeign { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
    }
}
