namespace VALNEVIK.Huxley.API.Entities
{
    public interface IReceivePaymentEvent : IBusinessEventBase
    {
    }
}
