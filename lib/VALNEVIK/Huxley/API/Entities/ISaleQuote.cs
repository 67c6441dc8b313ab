/*
 * Sale quote that adds read-only amounts, effective tax in local and foreign currency, a
 * foreign-sale flag and its lines to ISaleBase.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleQuote : ISaleBase
    {
        MutableAmount Amount { get; }
        MutableAmount EffectiveTaxAmount { get; }
        decimal? AmountForeign { get; }
        /// <summary>
        /// A plain decimal, while AmountForeign is nullable.
        /// </summary>
        decimal EffectiveTaxAmountForeign { get; }
        bool IsForeignSale { get; }
        IList<ISaleLineBase> Lines { get; }
    }
}
