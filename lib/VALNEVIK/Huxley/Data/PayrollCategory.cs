using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A payroll category of any kind, in one table so every category has its own id; its Type
    /// tells the kind, and each kind's service keeps to its own.
    /// </summary>
    public class PayrollCategory : IWagesPayrollCategory, IDeductionPayrollCategory, IExpensePayrollCategory, IEntitlementPayrollCategory,
        ITaxPayrollCategory, ISuperannuationExpensePayrollCategory, ISuperannuationDeductionAfterTaxPayrollCategory,
        ISuperannuationDeductionBeforeTaxPayrollCategory, IPayrollCategoriesLookup, IWagesPayrollCategorySummary,
        IDeductionPayrollCategorySummary, IExpensePayrollCategorySummary, IEntitlementsPayrollCategorySummary,
        ISuperannuationPayrollCategorySummary, ITaxesPayrollCategorySummary
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public PayrollCategoryType Type { get; set; }
        public STPCategory StpCategory { get; set; }
        public int? LinkedAccountId { get; set; }
        public WagePayrollCategoryType WageType { get; set; }
        public decimal HourlyRateMultiplier { get; set; }

        [JsonIgnore]
        public string Description => Name;
    }
}
