namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    public enum WagePayrollCategoryType
    {
        Salary,
        Hourly,
    }
}
