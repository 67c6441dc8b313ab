using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A part of a supplier payment applied to one bill or order, debited to its account.</summary>
    public interface IPayBillEventLineBase
    {
        int? AccountId { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
