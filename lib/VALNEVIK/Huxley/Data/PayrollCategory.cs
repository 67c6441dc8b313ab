/*
 * Base class for payroll category records. It keeps one flat set of properties covering wage,
 * deduction, expense, entitlement, superannuation and tax settings, so one object can serve every
 * category summary and lookup interface it implements. Which fields matter depends on Type.
 * AccountId and ExpenseAccountId switch between PayableAccountId and LinkedAccountId by Type, and
 * the superannuation summary derives its ContributionBasis from Type for the two deduction kinds.
 * Computed members carry JsonIgnore so Newtonsoft.Json does not write them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// What every payroll category record holds; each kind is a record type of its own (one table
    /// each), and ids are unique over all kinds. Type tells the kind to lookups and lists.
    /// </summary>
    public abstract class PayrollCategory : IPayrollCategory, IPayrollCategoriesLookup, IWagesPayrollCategorySummary,
        IDeductionPayrollCategorySummary, IExpensePayrollCategorySummary, IEntitlementsPayrollCategorySummary,
        ISuperannuationPayrollCategorySummary, ITaxesPayrollCategorySummary, IPayrollCategorySummary, VALNEVIK.Huxley.API.Projections.IPayrollCategoryProjection
    {
        public int Id { get; set; }
        /// <summary>
        /// IsNew is true only while Id is 0, so an Id of 0 marks an unsaved record.
        /// </summary>
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public PayrollCategoryType Type { get; set; }
        public STPCategory StpCategory { get; set; }
        public int? LinkedAccountId { get; set; }
        public WagePayrollCategoryType WageType { get; set; }
        public decimal HourlyRateMultiplier { get; set; }
        public SuperannuationContributionBasis ContributionBasis { get; set; }
        public decimal CalculationBasisPercentage { get; set; }
        public STPCategory Stp2Category { get; set; }
        public bool IsCalculationBasisPercentage { get; set; }
        public int? CalculationBasisPayrollCategoryId { get; set; }
        public decimal CalculationBasisAmount { get; set; }
        public DeductionCalculationBasisPeriod DeductionCalculationBasisPeriod { get; set; }
        public ExpenseCalculationBasisPeriod ExpenseCalculationBasisPeriod { get; set; }
        public int? PayableAccountId { get; set; }
        public bool IsLimited { get; set; }
        public decimal LimitPercentage { get; set; }
        public int? LimitPayrollCategoryId { get; set; }
        public decimal LimitAmount { get; set; }
        public PayrollLimitBasisPeriod LimitPeriod { get; set; }
        /// <summary>
        /// Starts as an empty list so ids can be added without a null check; assigning null
        /// replaces it.
        /// </summary>
        public List<int> ExemptPayrollCategoryIds { get; set; } = new List<int>();
        /// <summary>
        /// Created with the record, so its nested settings can be set straight away on a new
        /// category.
        /// </summary>
        public EntitlementCalculationBasisPayrollCategory CalculationBasisPayrollCategory { get; set; } = new EntitlementCalculationBasisPayrollCategory();
        public PayrollLimitBasisPeriod CalculationBasisPeriod { get; set; }
        public bool CarryRemainingLeaveOver { get; set; }
        public SuperannuationCalculationBasis CalculationBasis { get; set; }
        public SuperannuationCalculationBasisPeriod SuperCalculationBasisPeriod { get; set; }
        public SuperLimitBasisPeriod SuperLimitPeriod { get; set; }
        public ExpensePayrollCategoryContributionBasis ExpenseContributionBasis { get; set; }
        public SuperDeductionAfterTaxContributionBasis DeductionAfterTaxContributionBasis { get; set; }
        public decimal Exclusion { get; set; }
        public decimal Threshold { get; set; }
        public bool PrintOnPayAdvice { get; set; }
        public List<int> LinkedWagesCategoryIds { get; set; } = new List<int>();

        public bool IsSystem { get; set; }

        /// <summary>
        /// Description is just Name and is not serialised, so it always changes together with Name.
        /// </summary>
        [JsonIgnore]
        public string Description => Name;

        /// <summary>The account the category posts to: the payable account of superannuation and expenses, else the linked account.</summary>
        [JsonIgnore]
        public int? AccountId => Type == PayrollCategoryType.Superannuation || Type == PayrollCategoryType.Expense ? PayableAccountId : LinkedAccountId;

        /// <summary>
        /// For superannuation and expense categories the linked account is the expense side, while
        /// AccountId gives the payable account; every other type returns null here. Example: an
        /// Expense category with PayableAccountId 7 and LinkedAccountId 12 reports AccountId 7 and
        /// ExpenseAccountId 12. A wage category with LinkedAccountId 12 reports AccountId 12 and
        /// ExpenseAccountId null.
        /// </summary>
        [JsonIgnore]
        public int? ExpenseAccountId => Type == PayrollCategoryType.Superannuation || Type == PayrollCategoryType.Expense ? LinkedAccountId : null;

        /// <summary>In the superannuation list a deduction category's kind gives its basis.</summary>
        SuperannuationContributionBasis ISuperannuationPayrollCategorySummary.ContributionBasis =>
            Type == PayrollCategoryType.SuperannuationDeductionBeforeTax ? SuperannuationContributionBasis.DeductionBeforeTax
            : Type == PayrollCategoryType.SuperannuationDeductionAfterTax ? SuperannuationContributionBasis.DeductionAfterTaxEmployeeGuarantee
            : ContributionBasis;
    }
}
