namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The statement text lines a card wants on bank payments made to it.</summary>
    public interface IBankingDetailsSummary
    {
        string Detail1 { get; }
        string Detail2 { get; }
        string Detail3 { get; }
    }
}
