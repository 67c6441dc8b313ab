namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An after-tax superannuation line whose amount is entered on each pay.</summary>
    public interface IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine : IEmployeePayrollDetailsLineBase
    {
        int SuperannuationDeductionAfterTaxPayrollCategoryId { get; set; }
    }
}
