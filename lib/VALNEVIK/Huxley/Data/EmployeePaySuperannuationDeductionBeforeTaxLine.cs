/*
 * A before-tax superannuation deduction pay line whose category id is an alias for the base line's
 * payroll category.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A superannuation line deducted before tax of a pay.</summary>
    public class EmployeePaySuperannuationDeductionBeforeTaxLine : EmployeePayLine, IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine
    {
        [JsonIgnore]
        public int SuperannuationDeductionBeforeTaxPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Assigning the id here also stamps Type as a before-tax deduction.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.SuperannuationDeductionBeforeTax; }
        }
    }
}
