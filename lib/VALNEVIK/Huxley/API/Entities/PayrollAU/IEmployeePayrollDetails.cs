namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>The payroll details kept on an employee card.</summary>
    public interface IEmployeePayrollDetails
    {
        string PaySlipEmail { get; set; }
        PaySlipDeliveryOptions PaySlipDelivery { get; set; }
        StpEmploymentBasis StpEmploymentBasis { get; set; }
        EmploymentCategory EmploymentCategory { get; set; }
    }
}
