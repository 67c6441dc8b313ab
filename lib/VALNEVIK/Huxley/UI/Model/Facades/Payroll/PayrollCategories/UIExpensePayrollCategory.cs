/*
 * Binds an expense payroll category to its edit screen, and each property passes through to the
 * wrapped business object and raises a change notification after writing. The caller injects the
 * categories a percentage or limit may be based on, then builds the exemption candidates. Because
 * the candidates are drawn from the same basis categories, InjectCalculationBasisCategory has to
 * come before InjectNewExemptionPayrollCategoryRef. The employee ids loaded with the category and
 * the pending add and remove sets are kept here. ResetLinkedEmployeesCache clears only the pending
 * sets.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UIExpensePayrollCategory : UIEntity<IExpensePayrollCategory>
    {
        public UIExpensePayrollCategory()
        {
        }

        public UIExpensePayrollCategory(IExpensePayrollCategory category) : base(category)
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

        /// <summary>
        /// Stored independently of LinkedAccountId, and neither account id is checked here.
        /// </summary>
        public int? PayableAccountId
        {
            get { return BusinessObject.PayableAccountId; }
            set { BusinessObject.PayableAccountId = value; OnPropertyChanged(nameof(PayableAccountId)); }
        }

        /// <summary>
        /// The flag, percentage, basis id, amount and period are all stored side by side, and
        /// changing the flag clears none of the others.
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

        public ExpenseCalculationBasisPeriod ExpenseCalculationBasisPeriod
        {
            get { return BusinessObject.ExpenseCalculationBasisPeriod; }
            set { BusinessObject.ExpenseCalculationBasisPeriod = value; OnPropertyChanged(nameof(ExpenseCalculationBasisPeriod)); }
        }

        /// <summary>
        /// The limit values below are kept whatever IsLimited holds.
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

        /// <summary>The categories offered as exemptions, the selected ones being the exemptions saved.</summary>
        public List<UIExemptPayrollCategory> ExemptListIds { get; set; } = new List<UIExemptPayrollCategory>();

        /// <summary>The employees paid by this expense when it was loaded.</summary>
        public List<int> SelectedEmployeeIds { get; private set; } = new List<int>();

        /// <summary>Employees chosen to be paid by this expense, and those taken off it, linked when it is saved.</summary>
        public IEnumerable<int> AddLinkedEmployees { get; set; }

        public IEnumerable<int> RemoveLinkedEmployees { get; set; }

        public void InjectCalculationBasisCategory(IEnumerable<IPayrollCategory> wages)
        {
            // Snapshots the sequence and replaces the previous list. Exemption candidates are
            // later drawn from this list, so it must be filled first.
            CalculationBasisCategories = wages.ToList();
        }

        public void InjectLimitPayrollCategory(IEnumerable<IPayrollCategory> limits)
        {
            // Snapshots the limit categories and replaces the previous list; it is not used for
            // exemptions.
            LimitCategories = limits.ToList();
        }

        /// <summary>Offers each wages category (of the new exemption's kind) as an exemption, selected when it is one.</summary>
        public void InjectNewExemptionPayrollCategoryRef(IBasicPayrollCategoryRef newExemption)
        {
            // Treats a missing exempt id list as empty, so every candidate then starts unselected.
            var exempt = BusinessObject.ExemptPayrollCategoryIds ?? new List<int>();
            // Candidates come from CalculationBasisCategories, not from an argument. If nothing
            // was injected the list comes out empty. For example, take basis ids 2, 5 and 6, where
            // 2 and 6 match the new exemption's type, and exempt ids [6]. The result is entry 2
            // unselected and entry 6 selected.
            ExemptListIds = CalculationBasisCategories.Where(c => c.Type == newExemption.PayrollCategoryType).Select(c => new UIExemptPayrollCategory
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
            // Keeps the caller's list itself, not a copy.
            SelectedEmployeeIds = employeeIds;
        }

        public void ResetLinkedEmployeesCache()
        {
            // Sets both sets to null rather than empty. SelectedEmployeeIds is left untouched.
            AddLinkedEmployees = null;
            RemoveLinkedEmployees = null;
        }
    }
}
