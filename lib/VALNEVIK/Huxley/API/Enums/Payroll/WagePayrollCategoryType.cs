/*
 * Wage category kinds; OTE and OTH are aliases equal to Salary and Hourly.
 */
namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    public enum WagePayrollCategoryType
    {
        Salary,
        Hourly,
        OTE = Salary,
        OTH = Hourly,
    }
}
