/*
 * An entitlement pay line whose category id is an alias of the base PayrollCategoryId.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A leave line of a pay.</summary>
    public class EmployeePayEntitlementLine : EmployeePayLine, IEmployeePaymentTemplateEntitlementLine
    {
        [JsonIgnore]
        public int EntitlementPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Setting the alias also sets Type to Entitlements. The alias is ignored by JSON, so
            // only the base id and Type are stored.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.Entitlements; }
        }
    }
}
