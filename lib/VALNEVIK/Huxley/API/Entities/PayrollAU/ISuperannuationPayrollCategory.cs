namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A superannuation contribution.</summary>
    public interface ISuperannuationPayrollCategory : IPayrollCategory
    {
    }
}
