using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A part of a customer payment applied to one invoice or order, credited to its account.</summary>
    public interface IReceivePaymentEventLineBase
    {
        int? AccountId { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
    }
}
