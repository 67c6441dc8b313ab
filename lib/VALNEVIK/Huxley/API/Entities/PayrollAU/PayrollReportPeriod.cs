/*
 * Picks the span a pay history is shown for; after MonthToDate, Month2Date to Month12Date follow
 * in order, so their values rise with the number in the name.
 */
namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>The period the employee's pay history is shown for.</summary>
    public enum PayrollReportPeriod
    {
        SelectedPeriod,
        YearToDate,
        FinancialYearToDate,
        PrevYearToDate,
        PrevFinancialYear,
        MonthToDate,
        Month2Date,
        Month3Date,
        Month4Date,
        Month5Date,
        Month6Date,
        Month7Date,
        Month8Date,
        Month9Date,
        Month10Date,
        Month11Date,
        Month12Date,
    }
}
