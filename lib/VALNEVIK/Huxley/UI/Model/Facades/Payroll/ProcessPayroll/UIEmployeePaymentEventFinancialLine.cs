using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    /// <summary>A line of a recorded pay with an amount of money, and the jobs it is allocated to.</summary>
    public class UIEmployeePaymentEventFinancialLine : UIObject<IEmployeePaymentTemplateFinancialLine>
    {
        public UIEmployeePaymentEventFinancialLine()
        {
        }

        public UIEmployeePaymentEventFinancialLine(IEmployeePaymentTemplateFinancialLine line) : base(line)
        {
        }

        public PayrollCategoryType Type => ((IEmployeePaymentTemplateLineBase)BusinessObject).Type;

        public decimal? Amount => BusinessObject.Amount;

        public List<IEmployeePaymentTemplateJobAllocation> JobAllocationList => BusinessObject.JobAllocationList;

        /// <summary>Ticks the jobs the line is allocated to, with their amounts; from then on the line is allocated to the jobs ticked, as they are ticked.</summary>
        public void ShowAllocations(IList<UIJobSelection> jobs)
        {
            foreach (var job in jobs)
            {
                var allocation = JobAllocationList.FirstOrDefault(a => a.JobId == job.JobNumber);
                job.Checked = allocation != null;
                job.Amount = allocation?.Amount ?? 0;
                job.PropertyChanged += (sender, e) =>
                {
                    BusinessObject.JobAllocationList = jobs.Where(j => j.Checked).Select(j => (IEmployeePaymentTemplateJobAllocation)new EmployeePayJobAllocation { JobId = j.JobNumber, Amount = j.Amount }).ToList();
                    OnPropertyChanged(nameof(JobAllocationList));
                };
            }
        }
    }
}
