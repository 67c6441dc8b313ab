/*
 * A tax pay line whose category id is an alias for the base line's payroll category.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A tax line of a pay.</summary>
    public class EmployeePayTaxLine : EmployeePayLine, IEmployeePaymentTemplateTaxLine
    {
        [JsonIgnore]
        public int TaxPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Assigning the id here also stamps Type as Tax.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.Tax; }
        }
    }
}
