namespace VALNEVIK.Huxley.API.Entities
{
    public interface IReceiveRefundEvent : IBusinessEventBase
    {
        VALNEVIK.Huxley.API.ValueObjects.IPaymentDetails PaymentBankingDetails { get; }
    }
}
