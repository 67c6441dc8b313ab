namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A leave line of a pay: the hours accrued of a leave category.</summary>
    public interface IEmployeePaymentTemplateEntitlementLine : IEmployeePaymentTemplateLineBase
    {
        int EntitlementPayrollCategoryId { get; set; }
    }
}
