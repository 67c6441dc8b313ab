namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISettlePurchaseReturnEvent : IBusinessEventBase
    {
    }
}
