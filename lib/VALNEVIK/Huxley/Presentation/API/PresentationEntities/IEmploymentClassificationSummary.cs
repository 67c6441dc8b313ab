namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the employment classification list.</summary>
    public interface IEmploymentClassificationSummary
    {
        int Id { get; }
        string Description { get; }
    }
}
