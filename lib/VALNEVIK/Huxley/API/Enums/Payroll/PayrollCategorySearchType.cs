namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>Which payroll categories a payroll category lookup offers.</summary>
    public enum PayrollCategorySearchType
    {
        None,
        Wages_SuperDed_Group,
        Salary_Hourly_AccountingTotal,
        Hourly_AccountingTotal,
        HourlyWagesOnly,
        Deduction,
        Expense,
        Super,
        Tax,
        AllExceptGroups,
    }
}
