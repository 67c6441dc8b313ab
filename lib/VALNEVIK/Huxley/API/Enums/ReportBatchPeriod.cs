namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The periods a report batch can be printed for.</summary>
    public enum ReportBatchPeriod
    {
        MonthToDate,
        QuarterToDate,
        YearToDate,
        LastMonth,
        LastQuarter,
        LastYear
    }
}
