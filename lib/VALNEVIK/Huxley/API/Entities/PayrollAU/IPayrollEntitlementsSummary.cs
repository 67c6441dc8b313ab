namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employee's leave entitlements with their accruals for the current payroll year.</summary>
    public interface IPayrollEntitlementsSummary
    {
    }
}
