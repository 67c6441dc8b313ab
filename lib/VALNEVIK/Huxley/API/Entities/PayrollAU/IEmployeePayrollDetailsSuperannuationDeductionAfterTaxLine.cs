namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An after-tax superannuation line of standard pay.</summary>
    public interface IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine : IEmployeePayrollDetailsLineBase
    {
        int SuperannuationDeductionAfterTaxPayrollCategoryId { get; set; }
    }
}
