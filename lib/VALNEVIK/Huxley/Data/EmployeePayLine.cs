using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of one employee's pay: a payroll category with its hours and amount (hours accrued for an entitlement), and the jobs its amount is allocated to; its subclass tells its kind.</summary>
    public class EmployeePayLine : IEmployeePaymentTemplateLine, IEmployeePaymentTemplateFinancialLine
    {
        public int PayrollCategoryId { get; set; }
        public PayrollCategoryType Type { get; set; }
        public decimal Hours { get; set; }
        public decimal Amount { get; set; }
        public List<IEmployeePaymentTemplateJobAllocation> JobAllocationList { get; set; } = new List<IEmployeePaymentTemplateJobAllocation>();

        decimal? IEmployeePaymentTemplateFinancialLine.Amount => Amount;
    }
}
