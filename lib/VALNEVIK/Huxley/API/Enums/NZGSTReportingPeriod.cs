namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How often GST returns are filed; NoReturn when the business is not registered.</summary>
    public enum NZGSTReportingPeriod
    {
        NoReturn,
        Monthly,
        TwoMonthly,
        SixMonthly
    }
}
