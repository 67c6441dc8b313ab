using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>The refund of a supplier's debit, credited to the payables account.</summary>
    public interface IReceiveRefundForPurchaseEventLine
    {
        int? AccountId { get; set; }
        string Description { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
