namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A leave accrual line of standard pay.</summary>
    public interface IEmployeePayrollDetailsEntitlementLine : IEmployeePayrollDetailsLineBase
    {
        int EntitlementPayrollCategoryId { get; set; }
    }
}
