using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>What an entitlement accrues on: the kind of basis and the category it is a percentage of.</summary>
    public class EntitlementCalculationBasisPayrollCategory
    {
        public EntitlementCalculationBasisPayrollCategoryType PayrollCategoryTypeEnum { get; set; }
        public int? PayrollCategoryId { get; set; }
    }
}
