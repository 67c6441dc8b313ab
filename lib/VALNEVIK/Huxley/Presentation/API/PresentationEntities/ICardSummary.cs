namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A card row of the card lists.</summary>
    public interface ICardSummary
    {
        int Id { get; }
    }
}
