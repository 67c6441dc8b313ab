/*
 * Binds a wages payroll category to its edit screen. Each edited value is written onto the wrapped
 * business object before the change notification is raised. Besides the stored fields, it keeps
 * the pending sets of employees to add and remove, which ResetLinkedEmployeesCache sets back to
 * null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>A wages category on its screen: a salary, or hourly at a multiple of the employee's rate.</summary>
    public class UIHourlyWagesPayrollCategory : UIEntity<IWagesPayrollCategory>
    {
        public UIHourlyWagesPayrollCategory()
        {
        }

        public UIHourlyWagesPayrollCategory(IWagesPayrollCategory category) : base(category)
        {
        }

        /// <summary>
        /// Read straight from the business object, so it has no setter and raises no notification.
        /// </summary>
        public bool IsNew => BusinessObject.IsNew;

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public WagePayrollCategoryType WageType
        {
            get { return BusinessObject.WageType; }
            set { BusinessObject.WageType = value; OnPropertyChanged(nameof(WageType)); }
        }

        /// <summary>
        /// Stored as given. This class does not check it against WageType, so any value is kept
        /// whichever wage type is set.
        /// </summary>
        public decimal HourlyRateMultiplier
        {
            get { return BusinessObject.HourlyRateMultiplier; }
            set { BusinessObject.HourlyRateMultiplier = value; OnPropertyChanged(nameof(HourlyRateMultiplier)); }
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

        /// <summary>Employees chosen to be paid by this category, and those taken off it, linked when it is saved.</summary>
        public IEnumerable<int> AddLinkedEmployees { get; set; }

        public IEnumerable<int> RemoveLinkedEmployees { get; set; }

        /// <summary>
        /// Sets both to null rather than empty, so code reading them must treat null as nothing
        /// pending.
        /// </summary>
        public void ResetLinkedEmployeesCache()
        {
            AddLinkedEmployees = null;
            RemoveLinkedEmployees = null;
        }
    }
}
