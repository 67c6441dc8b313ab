/*
 * Facade for an hourly wages line whose amount follows its rate. Setting Rate writes it through,
 * raises a notice, then recomputes Amount, which raises its own notice.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    /// <summary>An hourly wages line: its amount is its hours at its rate.</summary>
    public class UIEmployeePayrollDetailsHourlyLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsHourlyLine>
    {
        public UIEmployeePayrollDetailsHourlyLine()
        {
        }

        public UIEmployeePayrollDetailsHourlyLine(IEmployeePayrollDetailsHourlyLine line) : base(line)
        {
        }

        public decimal Rate
        {
            get { return BusinessObject.Rate; }
            set
            {
                BusinessObject.Rate = value;
                OnPropertyChanged(nameof(Rate));
                RecalculateAmount();
            }
        }

        /// <summary>
        /// Amount is Hours times Rate, rounded to two places by decimal.Round's default to-even
        /// rule. For example, 10 hours at 2.3345 gives 23.345, which becomes 23.34. Setting Hours
        /// does not call this method.
        /// </summary>
        public void RecalculateAmount()
        {
            Amount = decimal.Round(Hours * Rate, 2);
        }
    }
}
