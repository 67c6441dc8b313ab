namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The period a payroll category's limit or entered amount is for.</summary>
    public enum PayrollLimitBasisPeriod
    {
        Week,
        Fortnight,
        Annual,
        FinancialYear,
        Payday,
        Shift,
    }
}
