namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payment method row for lookups.</summary>
    public interface IPaymentMethodLookup : ILookupKey
    {
        string Description { get; }
        VALNEVIK.Huxley.API.Entities.PaymentType Type { get; }
    }
}
