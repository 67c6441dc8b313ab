namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseEvent : IBusinessEventBase
    {
    }
}
