namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A card's row of the extras spend money shows for the card paid.</summary>
    public interface ICashPaymentCardExtras : ILookupKey
    {
    }
}
