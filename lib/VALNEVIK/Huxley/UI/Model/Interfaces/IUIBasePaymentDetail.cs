using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A payment screen's payment details, and whether to keep them on the customer's card.</summary>
    public interface IUIBasePaymentDetail
    {
        IUIObject<IPaymentDetails> PaymentDetails { get; }
        bool UpdateCustomerPaymentDetails { get; }
    }
}
