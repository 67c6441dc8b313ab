namespace VALNEVIK.Huxley.API.ValueObjects
{
    /// <summary>Payment details for a payment by card.</summary>
    public interface ICardPaymentDetails : IPaymentDetails, VALNEVIK.Huxley.API.Core.IDomainObject
    {
        string CardName { get; set; }
        string CardNumber { get; set; }
    }
}
