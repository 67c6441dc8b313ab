using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A line of the pay with an amount of money, which can be allocated to jobs.</summary>
    public class UIEmployeePaymentTemplateFinancialLine : UIEmployeePaymentTemplateLineBase
    {
        public UIEmployeePaymentTemplateFinancialLine()
        {
        }

        public UIEmployeePaymentTemplateFinancialLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }

        private List<IEmployeePaymentTemplateJobAllocation> Allocations => ((IEmployeePaymentTemplateFinancialLine)BusinessObject).JobAllocationList;

        public UIEmployeePaymentTemplateJobAllocationList JobAllocationList => new UIEmployeePaymentTemplateJobAllocationList(Allocations);

        public void ClearJobAllocationList()
        {
            Allocations.Clear();
            OnPropertyChanged(nameof(Job));
        }

        /// <summary>The job the line is allocated to when it is all one job's; empty otherwise.</summary>
        public string Job
        {
            get
            {
                IEnumerable<IJobLookup> jobs;
                return Allocations.Count == 1 && Context != null && Context.TryGetLookupData(out jobs)
                    ? jobs.FirstOrDefault(j => j.Id == Allocations[0].JobId)?.Identifier
                    : string.Empty;
            }
        }
    }
}
