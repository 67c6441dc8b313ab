using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>The part of a refund that pays out the credit of one sale; the account is the sale's receivables account.</summary>
    public interface IPayRefundEventLine
    {
        int? AccountId { get; set; }
        int SaleEventId { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
