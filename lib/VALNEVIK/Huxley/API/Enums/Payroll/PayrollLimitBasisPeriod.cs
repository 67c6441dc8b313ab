namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The period a payroll category's limit amount is for.</summary>
    public enum PayrollLimitBasisPeriod
    {
        Week,
        Fortnight,
        Annual,
    }
}
