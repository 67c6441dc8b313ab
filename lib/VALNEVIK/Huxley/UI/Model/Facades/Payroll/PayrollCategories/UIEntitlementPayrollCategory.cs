/*
 * Binds a leave entitlement payroll category to its edit screen, with setters that write to the
 * wrapped business object and then raise a change notification. The accrual basis lives on a
 * nested CalculationBasisPayrollCategory object. Its type is exposed as a plain int, and its
 * category id is resolved against a list the caller injects. InjectCalculationBasisCategory must
 * therefore run before CalculationBasisCategory can return anything. Exemption candidates are
 * rebuilt from the saved exempt ids, and employee ids are held here for the caller.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UIEntitlementPayrollCategory : UIEntity<IEntitlementPayrollCategory>
    {
        public UIEntitlementPayrollCategory()
        {
        }

        public UIEntitlementPayrollCategory(IEntitlementPayrollCategory category) : base(category)
        {
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        /// <summary>What the leave accrues on, as the number of an EntitlementCalculationBasisPayrollCategoryType.</summary>
        public int CalculationBasis
        {
            // Reading or writing needs a non-null CalculationBasisPayrollCategory on the business
            // object, since both sides dereference it.
            get { return (int)BusinessObject.CalculationBasisPayrollCategory.PayrollCategoryTypeEnum; }
            set
            {
                // The int is cast to the enum without checking that it names a defined member, so
                // any number is stored as given.
                BusinessObject.CalculationBasisPayrollCategory.PayrollCategoryTypeEnum = (EntitlementCalculationBasisPayrollCategoryType)value;
                OnPropertyChanged(nameof(CalculationBasis));
            }
        }

        /// <summary>The category or hours group the leave is a percentage of; null for entered hours.</summary>
        public IPayrollCategory CalculationBasisCategory
        {
            // Returns the first injected category whose Id matches the stored id. It is null when
            // nothing is injected yet, when the id is null, or when no entry matches. For example,
            // with injected ids 3 and 8 and a stored id of 8, it returns category 8. With a stored
            // id of 5, it returns null.
            get { return CalculationBasisCategories.FirstOrDefault(c => c.Id == BusinessObject.CalculationBasisPayrollCategory.PayrollCategoryId); }
            set
            {
                // Assigning null clears the stored id. A category not in
                // CalculationBasisCategories is stored, but the getter will then return null.
                BusinessObject.CalculationBasisPayrollCategory.PayrollCategoryId = value?.Id;
                OnPropertyChanged(nameof(CalculationBasisCategory));
            }
        }

        public decimal CalculationBasisPercentage
        {
            get { return BusinessObject.CalculationBasisPercentage; }
            set { BusinessObject.CalculationBasisPercentage = value; OnPropertyChanged(nameof(CalculationBasisPercentage)); }
        }

        public decimal CalculationBasisAmount
        {
            get { return BusinessObject.CalculationBasisAmount; }
            set { BusinessObject.CalculationBasisAmount = value; OnPropertyChanged(nameof(CalculationBasisAmount)); }
        }

        public PayrollLimitBasisPeriod CalculationBasisPeriod
        {
            get { return BusinessObject.CalculationBasisPeriod; }
            set { BusinessObject.CalculationBasisPeriod = value; OnPropertyChanged(nameof(CalculationBasisPeriod)); }
        }

        public bool CarryRemainingLeaveOver
        {
            get { return BusinessObject.CarryRemainingLeaveOver; }
            set { BusinessObject.CarryRemainingLeaveOver = value; OnPropertyChanged(nameof(CarryRemainingLeaveOver)); }
        }

        /// <summary>The wages categories the leave is taken as.</summary>
        public List<int> LinkedWagesCategoryIds
        {
            get { return BusinessObject.LinkedWagesCategoryIds; }
            set { BusinessObject.LinkedWagesCategoryIds = value; OnPropertyChanged(nameof(LinkedWagesCategoryIds)); }
        }

        public List<IPayrollCategory> CalculationBasisCategories { get; private set; } = new List<IPayrollCategory>();

        /// <summary>The categories offered as exemptions, the selected ones being the exemptions saved.</summary>
        public List<UIExemptPayrollCategory> ExemptListIds { get; set; } = new List<UIExemptPayrollCategory>();

        /// <summary>
        /// Read-only alias of ExemptListIds. Both return the same list object, so changes through
        /// either are seen by both.
        /// </summary>
        public List<UIExemptPayrollCategory> ExemptList => ExemptListIds;

        /// <summary>
        /// Starts empty. InjectSelectedEmployees later replaces it with the caller's own list, not
        /// a copy.
        /// </summary>
        public List<int> SelectedEmployeeIds { get; private set; } = new List<int>();

        public IEnumerable<int> AddLinkedEmployees { get; set; }

        public IEnumerable<int> RemoveLinkedEmployees { get; set; }

        public void InjectCalculationBasisCategory(IEnumerable<IPayrollCategory> categories)
        {
            // Snapshots the sequence and replaces the previous list. This is the list the
            // CalculationBasisCategory getter searches.
            CalculationBasisCategories = categories.ToList();
        }

        /// <summary>Offers each of the given categories as an exemption, selected when it is one.</summary>
        public void InjectNewExemptionPayrollCategoryRef(IEnumerable<IPayrollCategory> allowable)
        {
            // Treats a missing exempt id list as empty, so every candidate then starts unselected.
            var exempt = BusinessObject.ExemptPayrollCategoryIds ?? new List<int>();
            // No type filter is applied here: every allowable category becomes an entry, in the
            // given order. Ticking entries afterwards changes only these entries; this class does
            // not copy them to ExemptPayrollCategoryIds.
            ExemptListIds = allowable.Select(c => new UIExemptPayrollCategory
            {
                PayrollCategoryId = c.Id,
                PayrollCategoryType = (int)c.Type,
                Description = c.Description,
                TypeDescription = c.Type.ToString(),
                Selected = exempt.Contains(c.Id),
            }).ToList();
        }

        public void InjectSelectedEmployees(List<int> employeeIds)
        {
            // Keeps the caller's list itself, so later changes the caller makes to it show through
            // here.
            SelectedEmployeeIds = employeeIds;
        }
    }
}
