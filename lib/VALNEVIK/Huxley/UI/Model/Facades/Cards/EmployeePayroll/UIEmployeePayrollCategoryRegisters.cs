/*
 * Wraps one register entity from an employee's pay history for a category. Every value, the total
 * included, is read straight from that entity.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    /// <summary>An employee's pay history of one payroll category for a payroll year, month by month.</summary>
    public class UIEmployeePayrollCategoryRegisters : UIEntity<IEmployeePayrollCategoryRegisters>
    {
        public UIEmployeePayrollCategoryRegisters()
        {
        }

        public UIEmployeePayrollCategoryRegisters(IEmployeePayrollCategoryRegisters registers) : base(registers)
        {
        }

        public bool IsNew => BusinessObject.IsNew;

        public int PayrollCategoryId => BusinessObject.PayrollCategoryId;

        /// <summary>
        /// LINQ Sum adds the month amounts, so months of 100, 250 and 0 give 350. An empty month
        /// list gives 0.
        /// </summary>
        public decimal TotalRegistersAmount()
        {
            return BusinessObject.MonthAmounts.Sum();
        }
    }
}
