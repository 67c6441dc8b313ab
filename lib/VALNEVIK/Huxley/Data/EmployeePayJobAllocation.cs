/*
 * Allocates part of a pay line's amount to one job; Amount is nullable, so an allocation may hold
 * none.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePayJobAllocation : IEmployeePaymentTemplateFinancialLineJobAllocation
    {
        public int JobId { get; set; }
        public decimal? Amount { get; set; }
    }
}
