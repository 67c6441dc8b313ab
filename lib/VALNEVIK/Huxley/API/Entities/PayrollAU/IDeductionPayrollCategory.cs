namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A deduction taken from an employee's pay.</summary>
    public interface IDeductionPayrollCategory : IPayrollCategory
    {
    }
}
