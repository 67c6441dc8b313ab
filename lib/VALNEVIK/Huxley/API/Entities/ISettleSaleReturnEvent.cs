namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISettleSaleReturnEvent : IBusinessEventBase
    {
    }
}
