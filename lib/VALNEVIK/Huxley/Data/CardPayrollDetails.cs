using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The payroll details kept on an employee card.</summary>
    public class CardPayrollDetails : IEmployeePayrollDetails
    {
        public string PaySlipEmail { get; set; }
        public PaySlipDeliveryOptions PaySlipDelivery { get; set; }
        public StpEmploymentBasis StpEmploymentBasis { get; set; }
        public EmploymentCategory EmploymentCategory { get; set; }
    }
}
