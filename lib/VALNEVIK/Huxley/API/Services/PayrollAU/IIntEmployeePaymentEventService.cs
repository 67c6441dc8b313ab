namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    public interface IIntEmployeePaymentEventService : IEmployeePaymentEventService
    {
    }
}
