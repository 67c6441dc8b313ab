namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>How an account export treats the thirteenth (year-end adjustment) period.</summary>
    public enum ThirteenPeriodOptions
    {
        IgnoreThirteenPeriod,
        Only13PeriodDuringFiscalYear,
        Only13PeriodDuringClosingPeriod
    }
}
