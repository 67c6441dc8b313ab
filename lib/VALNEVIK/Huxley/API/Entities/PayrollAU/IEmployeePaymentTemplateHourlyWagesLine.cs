namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An hourly wages line of a pay.</summary>
    public interface IEmployeePaymentTemplateHourlyWagesLine : IEmployeePaymentTemplateLineBase
    {
        int HourlyWagesPayrollCategoryId { get; }
    }
}
