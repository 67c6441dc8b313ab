using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePayrollDetails : IEmployeePayrollDetails
    {
        public string PaySlipEmail { get; set; }
        public PaySlipDeliveryOptions PaySlipDelivery { get; set; }
        public StpEmploymentBasis StpEmploymentBasis { get; set; }
        public EmploymentCategory EmploymentCategory { get; set; }
    }
}
