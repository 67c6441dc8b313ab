/*
 * Generic base facade shared by every standard pay line, constrained to line entities. Hours and
 * Amount write through to the entity and raise a notice, while the payroll category id is
 * read-only.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    /// <summary>A line of an employee's standard pay on the payroll details screen.</summary>
    public class UIEmployeePayrollDetailsLine<T> : UIObject<T> where T : class, IEmployeePayrollDetailsLineBase
    {
        public UIEmployeePayrollDetailsLine()
        {
        }

        public UIEmployeePayrollDetailsLine(T line) : base(line)
        {
        }

        public int PayrollCategoryId => BusinessObject.PayrollCategoryId;

        /// <summary>
        /// Changing Hours here leaves Amount as it is. An amount is recomputed only where a
        /// subclass does so, as the hourly line does for Rate.
        /// </summary>
        public decimal Hours
        {
            get { return BusinessObject.Hours; }
            set { BusinessObject.Hours = value; OnPropertyChanged(nameof(Hours)); }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set { BusinessObject.Amount = value; OnPropertyChanged(nameof(Amount)); }
        }
    }
}
