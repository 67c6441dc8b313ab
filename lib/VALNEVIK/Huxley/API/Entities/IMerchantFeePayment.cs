using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The fee an online payment provider took out of a customer payment, paid out as a cash payment.</summary>
    public interface IMerchantFeePayment : IBusinessObject
    {
        int ReceivePaymentId { get; }
        MutableAmount Amount { get; }
        MutableAmount EffectiveTaxAmount { get; }
    }
}
