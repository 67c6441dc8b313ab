namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPayBillEvent : IBusinessEventBase
    {
    }
}
