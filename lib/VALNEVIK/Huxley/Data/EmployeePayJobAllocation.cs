using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePayJobAllocation : IEmployeePaymentTemplateJobAllocation
    {
        public int JobId { get; set; }
        public decimal? Amount { get; set; }
    }
}
