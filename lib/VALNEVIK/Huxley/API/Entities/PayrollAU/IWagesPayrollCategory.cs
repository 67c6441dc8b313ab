using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A kind of wages an employee is paid, such as base hourly or overtime.</summary>
    public interface IWagesPayrollCategory : IPayrollCategory
    {
        WagePayrollCategoryType WageType { get; set; }
        decimal HourlyRateMultiplier { get; set; }
        STPCategory Stp2Category { get; set; }
    }
}
