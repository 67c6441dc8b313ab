namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Superannuation the employer pays on top of wages.</summary>
    public interface ISuperannuationExpensePayrollCategory : ISuperannuationPayrollCategory
    {
    }
}
