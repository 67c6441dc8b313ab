namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A deduction line whose amount is entered on each pay.</summary>
    public interface IEmployeePayrollDetailsUserDefinedDeductionLine : IEmployeePayrollDetailsLineBase
    {
        int DeductionPayrollCategoryId { get; set; }
    }
}
