/*
 * Drives a job-selection list for one payroll template line, which is passed in as the first
 * entity parameter. It loads the job lookups and pre-checks the jobs already allocated to that
 * line, filling in their amounts. It also reports how much of the line's amount is still
 * unallocated. Amounts on tax, deduction and superannuation deduction lines are sign-flipped both
 * when rows are filled and when the remainder is worked out, so both use the same sign.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.HuxleyServices;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.API.CPLUX;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    // ReSharper disable once InconsistentNaming
    public class JobSelectionController : BaseControllerBusinessObject<IJobService, IJobLookup, IJobLookup, UIJobSelectionList, UIJobSelection>
    {
        public IEmployeePaymentTemplateFinancialLine SelectedLine
        {
            get
            {
                // The getter throws instead of returning null, so every member that reads
                // SelectedLine needs the parameter to be present.
                var line = EntInfo.GetParameter<IEmployeePaymentTemplateFinancialLine>(0);
                if (line != null)
                    return line;
                throw new HuxleyApplicationException("Job Selection window without a selected IEmployeePaymentTemplateFinancialLine ");
            }
        }

        protected override IEnumerable<IJobLookup> GetDataObjectList()
        {
            if (!Context.TryGetLookupDataWithRefresh<IJobLookup>(out var jobs))
            {
                throw new HuxleyApplicationException("Cannot find job lookup");
            }

            // The Select is lazy, so each Contains call below enumerates the allocation list
            // again.
            var selectedJobIds = SelectedLine.JobAllocationList.Select(j => j.JobId);

            // Hidden jobs are still listed when this line already allocates to them, so existing
            // allocations stay visible. Header jobs are never listed.
            return jobs
                    .Where(job => (job.IsVisible || selectedJobIds.Contains(job.Id)) && !job.IsHeader)
                    .OrderBy(a => a.Identifier);
        }

        protected override void OnAfterDataListLoaded(UIJobSelectionList list)
        {
            var shouldReverseAmount = ShouldReverseAmount();

            foreach (var job in SelectedLine.JobAllocationList)
            {
                // An allocation's JobId is matched against the row's JobNumber. Allocations whose
                // job is not in the list are skipped, and SingleOrDefault throws if two rows share
                // a number.
                var uiJob = DataList.SingleOrDefault(j => j.JobNumber == job.JobId);
                if (uiJob != null)
                {
                    uiJob.Checked = true;
                    // Amount!.Value throws if an allocation has no amount.
                    uiJob.Amount = shouldReverseAmount ? -job.Amount!.Value : job.Amount!.Value;
                }
            }
        }

        private bool ShouldReverseAmount()
        {
            return SelectedLine is IEmployeePaymentTemplateTaxLine
                || SelectedLine is IEmployeePaymentTemplateDeductionLine
                || SelectedLine is IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine
                || SelectedLine is IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine;
        }

        public decimal UnallocatedAmount
        {
            get
            {
                // The line amount is flipped the same way as the row amounts, so the subtraction
                // compares like signs.
                var selectionLineAmount = ShouldReverseAmount() ? -SelectedLine.Amount!.Value : SelectedLine.Amount!.Value;

                // For example, a tax line of -100 becomes 100. With checked rows of 30 and 50,
                // this returns 100 - 80 = 20.
                return selectionLineAmount - DataList.Sum(job => job.Amount);
            }
        }
    }
}
