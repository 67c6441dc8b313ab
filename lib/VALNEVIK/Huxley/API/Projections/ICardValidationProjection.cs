namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of a card: that it exists and is active.</summary>
    public interface ICardValidationProjection
    {
        int Id { get; set; }
        bool IsVisible { get; set; }
    }
}
