namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A salary sacrifice line whose amount is entered on each pay.</summary>
    public interface IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine : IEmployeePayrollDetailsLineBase
    {
        int SuperannuationDeductionBeforeTaxPayrollCategoryId { get; set; }
    }
}
