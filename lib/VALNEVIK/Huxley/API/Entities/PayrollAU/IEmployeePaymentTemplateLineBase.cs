namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line of an employee's pay: the kind of its payroll category, its hours (hours accrued, for an entitlement) and amount.</summary>
    public interface IEmployeePaymentTemplateLineBase
    {
        PayrollCategoryType Type { get; }
        decimal Hours { get; set; }
        decimal Amount { get; set; }
        int AccountId { get; set; }
    }
}
