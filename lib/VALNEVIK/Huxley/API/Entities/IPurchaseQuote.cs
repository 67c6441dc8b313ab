namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseQuote : IBusinessEventBase
    {
    }
}
