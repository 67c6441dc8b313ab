using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleQuote : ISaleBase
    {
        MutableAmount Amount { get; }
        MutableAmount EffectiveTaxAmount { get; }
        decimal? AmountForeign { get; }
        decimal EffectiveTaxAmountForeign { get; }
        bool IsForeignSale { get; }
    }
}
