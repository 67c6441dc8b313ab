namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The picture of a card, as image file bytes.</summary>
    public interface ICardImage
    {
        int CardId { get; set; }
        byte[] Image { get; set; }
    }
}
