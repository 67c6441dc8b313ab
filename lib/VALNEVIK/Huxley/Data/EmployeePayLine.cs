using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of one employee's pay, of whichever kind its Type tells: a payroll category with its hours and amount (hours accrued for an entitlement).</summary>
    public class EmployeePayLine : IEmployeePaymentTemplateLine, IEmployeePaymentTemplateHourlyWagesLine, IEmployeePaymentTemplateDeductionLine, IEmployeePaymentTemplateSuperannuationExpenseLine, IEmployeePaymentTemplateTaxLine, IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine, IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine
    {
        public int PayrollCategoryId { get; set; }
        public PayrollCategoryType Type { get; set; }
        public decimal Hours { get; set; }
        public decimal Amount { get; set; }

        [JsonIgnore]
        public int HourlyWagesPayrollCategoryId => PayrollCategoryId;

        [JsonIgnore]
        public int DeductionPayrollCategoryId => PayrollCategoryId;

        [JsonIgnore]
        public int SuperannuationExpensePayrollCategoryId => PayrollCategoryId;

        [JsonIgnore]
        public int TaxPayrollCategoryId => PayrollCategoryId;

        [JsonIgnore]
        public int SuperannuationDeductionBeforeTaxPayrollCategoryId => PayrollCategoryId;

        [JsonIgnore]
        public int SuperannuationDeductionAfterTaxPayrollCategoryId => PayrollCategoryId;
    }
}
