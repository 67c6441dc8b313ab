using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The employees' recorded pays, as the payroll screens work with them: numbering, reversing and printing their cheques.</summary>
    public interface IIntEmployeePaymentEventService : IEmployeePaymentEventService, IEventService<IEmployeePaymentEvent>, IValidator
    {
        string GetNextReversalEventId();
        string GetNextEventId(int accountId);
        void SetChequeAlreadyPrinted(int[] ids, string[] eventIds);

        /// <summary>Marks the pay's line for the job as charged on to the job's customer, or, when it is, as not.</summary>
        void ReimburseExpenses(int employeePaymentEventId, int lineId, int? jobId);
    }
}
