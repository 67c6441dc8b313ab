namespace VALNEVIK.Huxley.API.Entities
{
    public interface IReceiveRefundEvent : IBusinessEventBase
    {
    }
}
