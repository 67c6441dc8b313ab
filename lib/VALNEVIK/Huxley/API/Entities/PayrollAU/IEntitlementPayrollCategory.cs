namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Leave an employee accrues.</summary>
    public interface IEntitlementPayrollCategory : IPayrollCategory
    {
    }
}
