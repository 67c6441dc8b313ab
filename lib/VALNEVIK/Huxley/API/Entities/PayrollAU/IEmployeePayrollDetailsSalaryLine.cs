namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A salary line of standard pay.</summary>
    public interface IEmployeePayrollDetailsSalaryLine : IEmployeePayrollDetailsLineBase
    {
        int SalaryWagesPayrollCategoryId { get; set; }
    }
}
