namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employer expense paid on top of wages.</summary>
    public interface IExpensePayrollCategory : IPayrollCategory
    {
    }
}
