using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollCategoryRegisters : UIObject<IEmployeePayrollCategoryRegisters>
    {
        public UIEmployeePayrollCategoryRegisters()
        {
        }

        public UIEmployeePayrollCategoryRegisters(IEmployeePayrollCategoryRegisters registers) : base(registers)
        {
        }

        /// <summary>What was paid under the category in all months of the year.</summary>
        public decimal TotalRegistersAmount()
        {
            return BusinessObject.MonthAmounts.Sum();
        }
    }
}
