/*
 * An order built on Sale that adds a status, a back-ordered event id and a foreign paid amount.
 * PaidToDate reads and writes AmountPaid. Amount and EffectiveTaxAmount follow the same rule as
 * invoices and quotes: summed lines when there are any, otherwise the stored totals.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An order: a sale promised to the customer, posted only when made an invoice; deposits may be paid on it.</summary>
    public class SaleOrder : Sale, ISaleOrder
    {
        public SaleOrderStatus Status { get; set; }
        public string BackOrderedEventId { get; set; }
        public decimal AmountPaidForeign { get; set; }
        [JsonIgnore]
        IList<ISaleLineBase> ISaleOrder.Lines => SaleLines;
        [JsonIgnore]
        public MutableAmount PaidToDate => new MutableAmount(() => AmountPaid, v => AmountPaid = v);
        public decimal PaidToDateForeign => AmountPaidForeign;
        public bool IsForeignSale => ForeignCurrencyId != null;
        [JsonIgnore]
        public MutableAmount Amount => new MutableAmount(() => (Lines.Any() ? Lines.Sum(l => l.Amount) : Subtotal) - (IsTaxInclusive ? EffectiveTaxAmount.Value : 0), null);
        [JsonIgnore]
        public MutableAmount EffectiveTaxAmount => new MutableAmount(() => Lines.Any() ? Lines.Sum(l => l.TaxAmount) : TaxTotal, null);
        /// <summary>
        /// Null when the rate is null, zero or negative, because such a rate fails the comparison.
        /// Amount 150 at a rate of 1.5 gives 100.
        /// </summary>
        public decimal? AmountForeign => CurrencyExchangeRate > 0 ? Amount.Value / CurrencyExchangeRate : null;
        /// <summary>
        /// Gives 0, not null, when there is no positive rate.
        /// </summary>
        public decimal EffectiveTaxAmountForeign => CurrencyExchangeRate > 0 ? EffectiveTaxAmount.Value / CurrencyExchangeRate.Value : 0;
    }
}
