/*
 * Binds superannuation payroll categories to their edit screen. The generic class does the work:
 * each property passes through to the wrapped business object, several under other names, and each
 * setter raises a notification named after the facade property. The non-generic class fixes the
 * type to the base superannuation interface, while subclasses fix it to narrower ones. The kind
 * flags and the employee selections live only on the facade.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>A superannuation category of any kind on its screen.</summary>
    public class UISuperannuationPayrollCategory : UISuperannuationPayrollCategory<ISuperannuationPayrollCategory>
    {
        public UISuperannuationPayrollCategory()
        {
        }

        public UISuperannuationPayrollCategory(ISuperannuationPayrollCategory category) : base(category)
        {
        }
    }

    /// <summary>A superannuation category on its screen; LimitType is true when a limit applies.</summary>
    public class UISuperannuationPayrollCategory<T> : UIEntity<T> where T : class, ISuperannuationPayrollCategory
    {
        public UISuperannuationPayrollCategory()
        {
        }

        public UISuperannuationPayrollCategory(T category) : base(category)
        {
        }

        /// <summary>
        /// These three flags are plain facade state. They are not stored on the business object,
        /// raise no notification, and nothing here keeps them mutually exclusive.
        /// </summary>
        public bool IsSuperannuationExpensePayrollCategory { get; set; }

        public bool IsSuperannuationDeductionAfterTaxPayrollCategory { get; set; }

        public bool IsSuperannuationDeductionBeforeTaxPayrollCategory { get; set; }

        /// <summary>The employees paid by the category, and those chosen to be linked to it or taken off it when it is saved.</summary>
        public List<int> SelectedLinkedEmployees { get; set; }

        public IEnumerable<int> AddLinkedEmployees { get; set; }

        public IEnumerable<int> RemoveLinkedEmployees { get; set; }

        /// <summary>
        /// Sets both pending sets to null and leaves SelectedLinkedEmployees as it is.
        /// </summary>
        public void ResetLinkedEmployeesCache()
        {
            AddLinkedEmployees = null;
            RemoveLinkedEmployees = null;
        }

        /// <summary>
        /// Maps to the business object's Name, but notifies under the name Description.
        /// </summary>
        public string Description
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Description)); }
        }

        public SuperannuationContributionBasis SuperContributionBasis
        {
            get { return BusinessObject.ContributionBasis; }
            // Unlike the other setters, this one writes and notifies only when the value differs,
            // so assigning the current basis raises nothing.
            set { if (BusinessObject.ContributionBasis != value) { BusinessObject.ContributionBasis = value; OnPropertyChanged(nameof(SuperContributionBasis)); } }
        }

        public SuperannuationCalculationBasis CalculationBasis
        {
            get { return BusinessObject.CalculationBasis; }
            set { BusinessObject.CalculationBasis = value; OnPropertyChanged(nameof(CalculationBasis)); }
        }

        public decimal CalculationBasisPercentage
        {
            get { return BusinessObject.CalculationBasisPercentage; }
            set { BusinessObject.CalculationBasisPercentage = value; OnPropertyChanged(nameof(CalculationBasisPercentage)); }
        }

        public int? CalculationBasisPayrollCategory
        {
            get { return BusinessObject.CalculationBasisPayrollCategoryId; }
            set { BusinessObject.CalculationBasisPayrollCategoryId = value; OnPropertyChanged(nameof(CalculationBasisPayrollCategory)); }
        }

        public decimal CalculationBasisAmount
        {
            get { return BusinessObject.CalculationBasisAmount; }
            set { BusinessObject.CalculationBasisAmount = value; OnPropertyChanged(nameof(CalculationBasisAmount)); }
        }

        public SuperannuationCalculationBasisPeriod CalculationBasisPeriod
        {
            // Maps to SuperCalculationBasisPeriod, not to a property named CalculationBasisPeriod.
            get { return BusinessObject.SuperCalculationBasisPeriod; }
            set { BusinessObject.SuperCalculationBasisPeriod = value; OnPropertyChanged(nameof(CalculationBasisPeriod)); }
        }

        public decimal Exclusion
        {
            get { return BusinessObject.Exclusion; }
            set { BusinessObject.Exclusion = value; OnPropertyChanged(nameof(Exclusion)); }
        }

        public decimal Threshold
        {
            get { return BusinessObject.Threshold; }
            set { BusinessObject.Threshold = value; OnPropertyChanged(nameof(Threshold)); }
        }

        public bool PrintOnPayAdvice
        {
            get { return BusinessObject.PrintOnPayAdvice; }
            set { BusinessObject.PrintOnPayAdvice = value; OnPropertyChanged(nameof(PrintOnPayAdvice)); }
        }

        /// <summary>
        /// Maps to IsLimited. The limit percentage, category, amount and period below are stored
        /// whatever this holds.
        /// </summary>
        public bool LimitType
        {
            get { return BusinessObject.IsLimited; }
            set { BusinessObject.IsLimited = value; OnPropertyChanged(nameof(LimitType)); }
        }

        public decimal LimitPercentage
        {
            get { return BusinessObject.LimitPercentage; }
            set { BusinessObject.LimitPercentage = value; OnPropertyChanged(nameof(LimitPercentage)); }
        }

        /// <summary>
        /// Holds an id only, which is not checked against any list here.
        /// </summary>
        public int? LimitPayrollCategory
        {
            get { return BusinessObject.LimitPayrollCategoryId; }
            set { BusinessObject.LimitPayrollCategoryId = value; OnPropertyChanged(nameof(LimitPayrollCategory)); }
        }

        public decimal LimitAmount
        {
            get { return BusinessObject.LimitAmount; }
            set { BusinessObject.LimitAmount = value; OnPropertyChanged(nameof(LimitAmount)); }
        }

        public SuperLimitBasisPeriod LimitBasisPeriod
        {
            // Maps to SuperLimitPeriod on the business object.
            get { return BusinessObject.SuperLimitPeriod; }
            set { BusinessObject.SuperLimitPeriod = value; OnPropertyChanged(nameof(LimitBasisPeriod)); }
        }

        public List<int> ExemptList
        {
            // Exposes the exempt id list itself, with no selection wrapper in between, so the
            // screen edits ids directly.
            get { return BusinessObject.ExemptPayrollCategoryIds; }
            set { BusinessObject.ExemptPayrollCategoryIds = value; OnPropertyChanged(nameof(ExemptList)); }
        }

        public STPCategory StpCategory
        {
            get { return BusinessObject.StpCategory; }
            set { BusinessObject.StpCategory = value; OnPropertyChanged(nameof(StpCategory)); }
        }

        public int? LinkedAccountId
        {
            get { return BusinessObject.LinkedAccountId; }
            set { BusinessObject.LinkedAccountId = value; OnPropertyChanged(nameof(LinkedAccountId)); }
        }
    }
}
