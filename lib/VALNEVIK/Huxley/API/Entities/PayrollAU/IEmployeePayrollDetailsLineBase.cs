using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// A line of an employee's standard pay: the payroll category, its kind, and the hours or amount
    /// of a usual pay; a user-defined line's amount is entered on each pay.
    /// </summary>
    public interface IEmployeePayrollDetailsLineBase : IBusinessObject
    {
        int PayrollCategoryId { get; set; }
        PayrollCategoryType PayrollCategoryType { get; set; }
        bool IsUserDefined { get; set; }
        bool IsHourly { get; set; }
        decimal Hours { get; set; }
        decimal Amount { get; set; }
    }
}
