namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPayBillEvent : IBusinessEventBase
    {
        decimal Amount { get; }
        int? ForeignCurrencyId { get; }
    }
}
