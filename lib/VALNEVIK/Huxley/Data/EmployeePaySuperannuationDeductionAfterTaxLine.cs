/*
 * An after-tax superannuation deduction pay line whose category id is an alias for the base line's
 * payroll category.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A superannuation line deducted after tax of a pay.</summary>
    public class EmployeePaySuperannuationDeductionAfterTaxLine : EmployeePayLine, IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine
    {
        [JsonIgnore]
        public int SuperannuationDeductionAfterTaxPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Assigning the id here also stamps Type as an after-tax deduction.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.SuperannuationDeductionAfterTax; }
        }
    }
}
