using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of one employee's pay: a payroll category with its hours and amount (hours accrued for an entitlement); its subclass tells its kind.</summary>
    public class EmployeePayLine : IEmployeePaymentTemplateLine
    {
        public int PayrollCategoryId { get; set; }
        public PayrollCategoryType Type { get; set; }
        public decimal Hours { get; set; }
        public decimal Amount { get; set; }
    }
}
