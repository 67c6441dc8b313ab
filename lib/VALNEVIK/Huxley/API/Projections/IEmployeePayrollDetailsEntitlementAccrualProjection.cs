namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>An employee's leave of one category in a payroll year: hours carried over from the year before, and the balance accrued less taken so far.</summary>
    public interface IEmployeePayrollDetailsEntitlementAccrualProjection
    {
        int EmployeePayrollDetailsId { get; }
        int EntitlementPayrollCategoryId { get; }
        int PayrollYear { get; }
        decimal CarryOver { get; }
        decimal AsOfBalance { get; }
    }
}
