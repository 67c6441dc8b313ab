namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>What leave accrues on: an entered number of hours, a percentage of a wages category, or of an hours group.</summary>
    public enum EntitlementCalculationBasisPayrollCategoryType
    {
        UserEntered,
        Wages,
        Hourly,
    }
}
