/*
 * Account, amount and optional foreign amount of a purchase line; Amount has no setter.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventLine
    {
        int? AccountId { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
