namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A card's credit terms, which its sales take.</summary>
    public interface ITerm : ICreditTerms
    {
    }
}
