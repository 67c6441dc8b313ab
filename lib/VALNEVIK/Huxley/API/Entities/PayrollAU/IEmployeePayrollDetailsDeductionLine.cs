namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A deduction line of standard pay.</summary>
    public interface IEmployeePayrollDetailsDeductionLine : IEmployeePayrollDetailsLineBase
    {
        int DeductionPayrollCategoryId { get; set; }
    }
}
