namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>How a payroll category lookup is used: normally, for an employee's hourly wages, or for a final pay.</summary>
    public enum PayrollCategoryLookupSearchType
    {
        Normal,
        HourlyWageAlways,
        FinalPay,
    }
}
