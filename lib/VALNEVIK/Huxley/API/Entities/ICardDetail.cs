namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A card as the export writes it.</summary>
    public interface ICardDetail : ICard
    {
    }
}
