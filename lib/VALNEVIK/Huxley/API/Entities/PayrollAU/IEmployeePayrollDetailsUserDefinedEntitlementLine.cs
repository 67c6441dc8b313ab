namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A leave accrual line whose hours are entered on each pay.</summary>
    public interface IEmployeePayrollDetailsUserDefinedEntitlementLine : IEmployeePayrollDetailsLineBase
    {
        int EntitlementPayrollCategoryId { get; set; }
    }
}
