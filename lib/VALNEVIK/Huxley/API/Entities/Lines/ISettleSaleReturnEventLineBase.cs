using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A part of a customer's credit applied to one invoice or order.</summary>
    public interface ISettleSaleReturnEventLineBase
    {
        int? AccountId { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
