/*
 * Supplies the job list for a job selection screen and reads three positional values from the
 * entity parameters: the selected line (slot 0), a read-only flag (slot 1) and a reversal flag
 * (slot 2). GetDataObjectList loads the detail jobs sorted by Identifier. When slot 0 holds an
 * employee payment event financial line, it keeps the visible jobs plus any job already allocated
 * to that line. Otherwise it returns null.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class JobSelectionController : BaseControllerBusinessObject<IJobService, IJob, IJob, UIJobSelectionList, UIJobSelection>
    {
        public object SelectedLine
        {
            get
            {
                // Returns null when the parameters are missing or empty.
                if (EntInfo.Parameters != null)
                {
                    if(EntInfo.Parameters.Any())
                        return EntInfo.Parameters[0];
                }

                return null;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    // Slot 1 is cast without a type check, so it must hold a bool whenever two or
                    // more parameters are passed.
                    if (EntInfo.Parameters.Count() > 1)
                        return (bool)EntInfo.Parameters[1];
                }

                return false;
            }
        }

        public bool InReversalMode
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 2)
                    {
                        // Unlike slot 1, slot 2 is type-checked, and a non-bool value reads as
                        // false.
                        if (EntInfo.Parameters[2] is bool)
                            return (bool) EntInfo.Parameters[2];
                    }
                }

                return false;
            }
        }

        protected override IEnumerable<IJob> GetDataObjectList()
        {
            var jobList = ObjectService.GetDetailJobs().OrderBy(e => e.Identifier);

            var selectedEmployeePaymentEventLine = SelectedLine as UIEmployeePaymentEventFinancialLine;
            if (selectedEmployeePaymentEventLine != null)
            {
                var selectedJobIds = selectedEmployeePaymentEventLine.JobAllocationList.Select(j => j.JobId);

                // A hidden job stays listed when the line already allocates to it. For example, a
                // hidden job with Id 7 that is in the line's JobAllocationList is kept, so
                // existing allocations still show.
                return jobList.Where(job => job.IsVisible || selectedJobIds.Contains(job.Id));
            }

            return null;
        }
    }
}
