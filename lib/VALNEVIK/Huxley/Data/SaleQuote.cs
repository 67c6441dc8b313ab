/*
 * A quote built on Sale with computed amounts: summed lines when there are any, otherwise Subtotal
 * and TaxTotal, with tax taken off only for tax-inclusive prices.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A quote: prices offered to a customer; it posts nothing.</summary>
    public class SaleQuote : Sale, ISaleQuote
    {
        [JsonIgnore]
        public MutableAmount Amount => new MutableAmount(() => (Lines.Any() ? Lines.Sum(l => l.Amount) : Subtotal) - (IsTaxInclusive ? EffectiveTaxAmount.Value : 0), null);
        [JsonIgnore]
        public MutableAmount EffectiveTaxAmount => new MutableAmount(() => Lines.Any() ? Lines.Sum(l => l.TaxAmount) : TaxTotal, null);
        /// <summary>
        /// Null unless the exchange rate is positive; Amount 200 at a rate of 0.8 gives 250.
        /// </summary>
        public decimal? AmountForeign => CurrencyExchangeRate > 0 ? Amount.Value / CurrencyExchangeRate : null;
        /// <summary>
        /// Gives 0 rather than null when no positive rate is set.
        /// </summary>
        public decimal EffectiveTaxAmountForeign => CurrencyExchangeRate > 0 ? EffectiveTaxAmount.Value / CurrencyExchangeRate.Value : 0;
        public bool IsForeignSale => ForeignCurrencyId != null;
        [JsonIgnore]
        IList<ISaleLineBase> ISaleQuote.Lines => SaleLines;
    }
}
