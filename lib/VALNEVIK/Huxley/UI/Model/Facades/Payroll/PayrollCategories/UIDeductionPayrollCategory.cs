/*
 * Binds a deduction payroll category to its edit screen. Each property passes through to the
 * wrapped business object and raises a change notification after writing. Before the pick lists
 * are used, the caller injects the categories a percentage or limit may be based on. The caller
 * also injects the exemption candidates, which are built from the exempt ids already saved.
 * Exemption choices reach the business object only when a whole UIExemptPayrollCategoryList is
 * assigned to ExemptList, because that setter copies the ids of its selected entries.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UIDeductionPayrollCategory : UIEntity<IDeductionPayrollCategory>
    {
        /// <summary>
        /// Starts as an empty list so ExemptList can be read before InjectExemptBusinessObject
        /// runs. Both that method and the ExemptList setter replace this object rather than filling
        /// it.
        /// </summary>
        private UIExemptPayrollCategoryList _exemptList = new UIExemptPayrollCategoryList();

        public UIDeductionPayrollCategory()
        {
        }

        public UIDeductionPayrollCategory(IDeductionPayrollCategory category) : base(category)
        {
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public int? LinkedAccountId
        {
            get { return BusinessObject.LinkedAccountId; }
            set { BusinessObject.LinkedAccountId = value; OnPropertyChanged(nameof(LinkedAccountId)); }
        }

        public STPCategory StpCategory
        {
            get { return BusinessObject.StpCategory; }
            set { BusinessObject.StpCategory = value; OnPropertyChanged(nameof(StpCategory)); }
        }

        public STPCategory Stp2Category
        {
            get { return BusinessObject.Stp2Category; }
            set { BusinessObject.Stp2Category = value; OnPropertyChanged(nameof(Stp2Category)); }
        }

        /// <summary>
        /// The flag, percentage, basis category id, fixed amount and period are all stored side by
        /// side. Setting IsCalculationBasisPercentage clears none of the others, so values for the
        /// basis not chosen stay on the business object.
        /// </summary>
        public bool IsCalculationBasisPercentage
        {
            get { return BusinessObject.IsCalculationBasisPercentage; }
            set { BusinessObject.IsCalculationBasisPercentage = value; OnPropertyChanged(nameof(IsCalculationBasisPercentage)); }
        }

        public decimal CalculationBasisPercentage
        {
            get { return BusinessObject.CalculationBasisPercentage; }
            set { BusinessObject.CalculationBasisPercentage = value; OnPropertyChanged(nameof(CalculationBasisPercentage)); }
        }

        /// <summary>
        /// Stores only an id. Nothing here checks it against CalculationBasisCategories, so an id
        /// absent from that list is kept as given.
        /// </summary>
        public int? CalculationBasisPayrollCategoryId
        {
            get { return BusinessObject.CalculationBasisPayrollCategoryId; }
            set { BusinessObject.CalculationBasisPayrollCategoryId = value; OnPropertyChanged(nameof(CalculationBasisPayrollCategoryId)); }
        }

        public decimal CalculationBasisAmount
        {
            get { return BusinessObject.CalculationBasisAmount; }
            set { BusinessObject.CalculationBasisAmount = value; OnPropertyChanged(nameof(CalculationBasisAmount)); }
        }

        public DeductionCalculationBasisPeriod DeductionCalculationBasisPeriod
        {
            get { return BusinessObject.DeductionCalculationBasisPeriod; }
            set { BusinessObject.DeductionCalculationBasisPeriod = value; OnPropertyChanged(nameof(DeductionCalculationBasisPeriod)); }
        }

        /// <summary>
        /// Like the calculation basis, the limit percentage, category, amount and period below are
        /// kept whatever IsLimited holds.
        /// </summary>
        public bool IsLimited
        {
            get { return BusinessObject.IsLimited; }
            set { BusinessObject.IsLimited = value; OnPropertyChanged(nameof(IsLimited)); }
        }

        public decimal LimitPercentage
        {
            get { return BusinessObject.LimitPercentage; }
            set { BusinessObject.LimitPercentage = value; OnPropertyChanged(nameof(LimitPercentage)); }
        }

        public int? LimitPayrollCategoryId
        {
            get { return BusinessObject.LimitPayrollCategoryId; }
            set { BusinessObject.LimitPayrollCategoryId = value; OnPropertyChanged(nameof(LimitPayrollCategoryId)); }
        }

        public decimal LimitAmount
        {
            get { return BusinessObject.LimitAmount; }
            set { BusinessObject.LimitAmount = value; OnPropertyChanged(nameof(LimitAmount)); }
        }

        public PayrollLimitBasisPeriod LimitPeriod
        {
            get { return BusinessObject.LimitPeriod; }
            set { BusinessObject.LimitPeriod = value; OnPropertyChanged(nameof(LimitPeriod)); }
        }

        /// <summary>The wages categories and groups a percentage may be of.</summary>
        public List<IPayrollCategory> CalculationBasisCategories { get; private set; } = new List<IPayrollCategory>();

        /// <summary>The wages categories and groups a limit percentage may be of.</summary>
        public List<IPayrollCategory> LimitCategories { get; private set; } = new List<IPayrollCategory>();

        /// <summary>The categories offered as exemptions; setting it keeps the selected ones as the exemptions.</summary>
        public UIExemptPayrollCategoryList ExemptList
        {
            get { return _exemptList; }
            set
            {
                _exemptList = value;
                // The ids are copied once, at assignment. Ticking an entry inside the current list
                // later changes nothing on the business object until a list is assigned again. For
                // example, entries 4 (selected) and 9 (not selected) store [4]. An empty list
                // stores an empty id list.
                BusinessObject.ExemptPayrollCategoryIds = value.ExemptList.Where(e => e.Selected).Select(e => e.PayrollCategoryId).ToList();
                OnPropertyChanged(nameof(ExemptList));
            }
        }

        /// <summary>Employees chosen to be paid by this deduction, and those taken off it, linked when it is saved.</summary>
        public IEnumerable<int> AddLinkedEmployees { get; set; }

        /// <summary>
        /// Both sets start null, and nothing in this class reads, fills or clears them.
        /// </summary>
        public IEnumerable<int> RemoveLinkedEmployees { get; set; }

        public void InjectIWagesPayrollCategoryBusinessObject(IEnumerable<IPayrollCategory> wages, IEnumerable<IPayrollCategory> wagesGroups)
        {
            // Wages come first and groups follow, in the order given, and duplicates are kept. The
            // previous list is replaced, not merged. Neither argument may be null, since Concat
            // throws on a null source.
            CalculationBasisCategories = wages.Concat(wagesGroups).ToList();
        }

        public void InjectLimitedPayrollCategoryBusinessObject(IEnumerable<IPayrollCategory> limits, IEnumerable<IPayrollCategory> limitGroups)
        {
            // Works like the wages pair: limits come before groups, duplicates are kept and the
            // previous list is replaced.
            LimitCategories = limits.Concat(limitGroups).ToList();
        }

        /// <summary>Offers each allowable category (of the new exemption's kind) as an exemption, selected when it is one.</summary>
        public void InjectExemptBusinessObject(IBasicPayrollCategoryRef newExemption, IEnumerable<IPayrollCategory> allowable)
        {
            // Treats a missing exempt id list as empty, so every candidate then starts unselected.
            var exempt = BusinessObject.ExemptPayrollCategoryIds ?? new List<int>();
            // Assigns the field directly, so no change notification is raised and
            // ExemptPayrollCategoryIds is left as it was. For example, take allowable ids 4, 7 and
            // 9, where only 4 and 9 match the new exemption's type, and saved exempt ids [9]. The
            // result is entry 4 unselected and entry 9 selected, and 7 is dropped.
            _exemptList = new UIExemptPayrollCategoryList
            {
                ExemptList = allowable.Where(c => c.Type == newExemption.PayrollCategoryType).Select(c => new UIExemptPayrollCategory
                {
                    PayrollCategoryId = c.Id,
                    PayrollCategoryType = (int)c.Type,
                    Description = c.Description,
                    TypeDescription = c.Type.ToString(),
                    Selected = exempt.Contains(c.Id),
                }).ToList()
            };
        }
    }
}
