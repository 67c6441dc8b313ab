namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An hourly wages line of standard pay: hours at a rate.</summary>
    public interface IEmployeePayrollDetailsHourlyLine : IEmployeePayrollDetailsLineBase
    {
        int HourlyWagesPayrollCategoryId { get; set; }
        decimal Rate { get; set; }
    }
}
