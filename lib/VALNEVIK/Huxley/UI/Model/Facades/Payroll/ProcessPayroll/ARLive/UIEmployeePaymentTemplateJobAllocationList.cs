using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The jobs a line of a pay is allocated to; an allocation added is kept on the line as a record of the company file.</summary>
    public class UIEmployeePaymentTemplateJobAllocationList : Collection<IEmployeePaymentTemplateFinancialLineJobAllocation>
    {
        private readonly List<IEmployeePaymentTemplateJobAllocation> _allocations;

        public UIEmployeePaymentTemplateJobAllocationList(List<IEmployeePaymentTemplateJobAllocation> allocations)
            : base(allocations.Select(a => a as IEmployeePaymentTemplateFinancialLineJobAllocation ?? new EmployeePayJobAllocation { JobId = a.JobId, Amount = a.Amount }).ToList())
        {
            _allocations = allocations;
        }

        protected override void InsertItem(int index, IEmployeePaymentTemplateFinancialLineJobAllocation item)
        {
            var record = new EmployeePayJobAllocation { JobId = item.JobId, Amount = item.Amount };
            base.InsertItem(index, record);
            _allocations.Insert(index, record);
        }
    }
}
