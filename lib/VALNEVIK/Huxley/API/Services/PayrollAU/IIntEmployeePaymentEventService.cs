using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The employees' recorded pays, as the payroll screens work with them: numbering, reversing and printing their cheques.</summary>
    public interface IIntEmployeePaymentEventService : IEmployeePaymentEventService, IEventService<IEmployeePaymentEvent>
    {
        string GetNextReversalEventId();
        string GetNextEventId(int accountId);
        void SetChequeAlreadyPrinted(int[] ids, string[] eventIds);
    }
}
