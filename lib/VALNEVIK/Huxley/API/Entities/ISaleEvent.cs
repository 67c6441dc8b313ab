namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleEvent : IBusinessEventBase
    {
    }
}
