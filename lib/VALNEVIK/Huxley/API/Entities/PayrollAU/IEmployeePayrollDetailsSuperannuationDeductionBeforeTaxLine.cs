namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A salary sacrifice line of standard pay.</summary>
    public interface IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine : IEmployeePayrollDetailsLineBase
    {
        int SuperannuationDeductionBeforeTaxPayrollCategoryId { get; set; }
    }
}
