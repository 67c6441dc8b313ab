using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A part of a supplier's debit applied to one bill or order.</summary>
    public interface ISettlePurchaseReturnEventLineBase
    {
        int? AccountId { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
