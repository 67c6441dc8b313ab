namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>How a superannuation contribution is worked out: entered on each pay, a percentage of wages, or an amount a period.</summary>
    public enum SuperannuationCalculationBasis
    {
        ManuallyEnter,
        PercentageOfPayrollCategory,
        AmountPerPeriod,
    }
}
