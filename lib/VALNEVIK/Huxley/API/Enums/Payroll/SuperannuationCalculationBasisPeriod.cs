namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The period a superannuation contribution's amount is for.</summary>
    public enum SuperannuationCalculationBasisPeriod
    {
        Weekly,
        Fortnightly,
        SemiMonthly,
        Monthly,
        Quarterly,
    }
}
