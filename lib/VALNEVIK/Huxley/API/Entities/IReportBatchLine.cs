namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One report of a batch, kept by its report type name.</summary>
    public interface IReportBatchLine
    {
        string ReportTypeName { get; set; }
    }
}
