/*
 * A deduction pay line whose category id is an alias of the base PayrollCategoryId.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A deduction line of a pay.</summary>
    public class EmployeePayDeductionLine : EmployeePayLine, IEmployeePaymentTemplateDeductionLine
    {
        [JsonIgnore]
        public int DeductionPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Setting the alias also sets Type to Deduction. The alias is ignored by JSON, so only
            // the base id and Type are stored.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.Deduction; }
        }
    }
}
