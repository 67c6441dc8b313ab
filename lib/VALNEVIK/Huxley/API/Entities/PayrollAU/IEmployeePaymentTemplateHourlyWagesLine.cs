using System;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An hourly wages line of a pay; when it pays leave, the entitlement the hours are taken from and the days of leave.</summary>
    public interface IEmployeePaymentTemplateHourlyWagesLine : IEmployeePaymentTemplateLineBase
    {
        int HourlyWagesPayrollCategoryId { get; set; }
        int? EntitlementPayrollCategoryId { get; set; }
        DateTime? StartDate { get; set; }
        DateTime? EndDate { get; set; }
    }
}
