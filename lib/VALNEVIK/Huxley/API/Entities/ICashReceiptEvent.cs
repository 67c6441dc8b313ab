namespace VALNEVIK.Huxley.API.Entities
{
    public interface ICashReceiptEvent : IBusinessEventBase
    {
    }
}
