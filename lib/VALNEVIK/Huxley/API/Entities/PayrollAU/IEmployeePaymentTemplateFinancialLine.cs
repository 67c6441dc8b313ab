using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line of a pay with an amount of money, which can be allocated to jobs.</summary>
    public interface IEmployeePaymentTemplateFinancialLine
    {
        decimal? Amount { get; }
        List<IEmployeePaymentTemplateJobAllocation> JobAllocationList { get; set; }
    }
}
