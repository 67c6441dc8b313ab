namespace VALNEVIK.Huxley.Presentation.API.Reporting.Reports.TimeBilling
{
    /// <summary>Which activity slips are listed: those still open for billing, those completed, or all.</summary>
    public enum SlipStatus
    {
        All,
        Open,
        Completed
    }
}
