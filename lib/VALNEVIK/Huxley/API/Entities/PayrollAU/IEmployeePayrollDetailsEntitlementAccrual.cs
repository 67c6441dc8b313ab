namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Leave hours an employee carries into a payroll year for an entitlement.</summary>
    public interface IEmployeePayrollDetailsEntitlementAccrual
    {
        int PayrollCategoryId { get; set; }
        int PayrollYear { get; set; }
        decimal CarriedOverHours { get; set; }
    }
}
