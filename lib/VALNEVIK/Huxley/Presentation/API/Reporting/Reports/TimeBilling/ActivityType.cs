namespace VALNEVIK.Huxley.Presentation.API.Reporting.Reports.TimeBilling
{
    /// <summary>Which activities a time billing report takes: those measured in time or all.</summary>
    public enum ActivityType
    {
        All,
        Time
    }
}
