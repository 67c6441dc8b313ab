namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>How often an employee is paid.</summary>
    public enum FrequencyOfPay
    {
        Weekly,
        Fortnightly,
        FourWeekly,
        SemiMonthly,
        Monthly,
        EveryMonth = Monthly,
    }
}
