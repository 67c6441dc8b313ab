namespace VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards
{
    /// <summary>A card as a row of the card reports and pick lists.</summary>
    public interface IRptCardSummary
    {
        int Id { get; }
        string CardName { get; }
        string Identifier { get; }
    }
}
