using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>Pays of employees, recorded by the pay run.</summary>
    public interface IIntEmployeePaymentEventService : IEventService<IEmployeePaymentEvent>
    {
        /// <summary>Marks the pay's line for the job as charged on to the job's customer, or, when it is, as not.</summary>
        void ReimburseExpenses(int employeePaymentEventId, int lineId, int? jobId);
    }
}
