/*
 * Wraps one employee's timesheet summary for the pay run screen and adds a tick the user can
 * toggle. The employee, start date and hours are read from the wrapped summary each time they are
 * asked for, so they always match it.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>An employee's unprocessed timesheet hours of the pay period; checked, the pay run pays them.</summary>
    public class UIPayrollTimesheetSummary : UIObject<IPayrollTimesheetSummary>
    {
        /// <summary>
        /// Starts ticked, so every summary is included until the user clears it. The tick is kept
        /// only in this wrapper, not on the summary.
        /// </summary>
        private bool _checked = true;

        public UIPayrollTimesheetSummary()
        {
        }

        public UIPayrollTimesheetSummary(IPayrollTimesheetSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                OnPropertyChanged(nameof(Checked));
            }
        }

        public int EmployeeId => BusinessObject.EmployeeId;

        public DateTime StartDate => BusinessObject.StartDate;

        /// <summary>
        /// Summed afresh on every read over all lines, so a summary with no lines gives 0; for
        /// example, lines of 7.5 and 4 give 11.5.
        /// </summary>
        public decimal Hours => BusinessObject.Lines.Sum(l => l.Hours);
    }
}
