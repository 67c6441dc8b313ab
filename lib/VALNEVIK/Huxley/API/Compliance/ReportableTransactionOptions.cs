namespace VALNEVIK.Huxley.API.Compliance
{
    /// <summary>Which payments of the year the review lists.</summary>
    public enum ReportableTransactionOptions
    {
        All,
        Reportable,
        NotReportable
    }
}
