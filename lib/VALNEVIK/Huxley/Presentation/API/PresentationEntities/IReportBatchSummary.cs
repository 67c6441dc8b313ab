namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A report batch as listed.</summary>
    public interface IReportBatchSummary
    {
        int Id { get; }
        string BatchName { get; }
    }
}
