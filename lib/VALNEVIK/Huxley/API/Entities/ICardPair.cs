namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Two cards to combine: the secondary one is merged into the primary one.</summary>
    public interface ICardPair
    {
        ICard PrimaryCard { get; set; }
        ICard SecondaryCard { get; set; }
    }
}
