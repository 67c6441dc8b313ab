namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The employees' recorded pays, as the payroll screens work with them.</summary>
    public interface IIntEmployeePaymentEventService : IEmployeePaymentEventService
    {
    }
}
