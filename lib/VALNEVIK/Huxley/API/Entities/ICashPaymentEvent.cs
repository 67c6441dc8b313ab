namespace VALNEVIK.Huxley.API.Entities
{
    public interface ICashPaymentEvent : IBusinessEventBase
    {
    }
}
