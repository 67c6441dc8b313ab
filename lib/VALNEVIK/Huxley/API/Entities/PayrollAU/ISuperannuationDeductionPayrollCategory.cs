namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Superannuation taken from an employee's pay.</summary>
    public interface ISuperannuationDeductionPayrollCategory : ISuperannuationPayrollCategory
    {
    }
}
