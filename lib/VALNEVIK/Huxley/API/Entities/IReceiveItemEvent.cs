namespace VALNEVIK.Huxley.API.Entities
{
    public interface IReceiveItemEvent : IBusinessEventBase
    {
    }
}
