namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A shipping method row for lookups.</summary>
    public interface IShippingMethodLookup : ILookupKey
    {
        string Description { get; }
    }
}
