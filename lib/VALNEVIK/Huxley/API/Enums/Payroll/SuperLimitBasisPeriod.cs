namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The period a superannuation contribution's limit is for.</summary>
    public enum SuperLimitBasisPeriod
    {
        Weekly,
        Fortnightly,
        SemiMonthly,
        Monthly,
        Quarterly,
    }
}
