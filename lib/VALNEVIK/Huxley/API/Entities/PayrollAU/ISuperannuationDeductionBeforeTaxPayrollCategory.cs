namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Superannuation taken from pay before tax (salary sacrifice).</summary>
    public interface ISuperannuationDeductionBeforeTaxPayrollCategory : ISuperannuationDeductionPayrollCategory
    {
    }
}
