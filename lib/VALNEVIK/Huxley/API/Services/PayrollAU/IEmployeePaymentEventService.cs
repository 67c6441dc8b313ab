/*
 * Adds to the shared event calls a factory for new pay allocations and a bulk call that sets one
 * document action on several pays by id.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The employees' recorded pays.</summary>
    public interface IEmployeePaymentEventService : IEventService<IEmployeePaymentEvent>
    {
        IEmployeePaymentEventAllocation GetNewEmployeePaymentEventAllocation();
        void UpdateDocumentActionPerformed(System.Collections.Generic.IList<int> employeePaymentEventIds, VALNEVIK.Huxley.API.Enums.DocumentAction documentAction);
    }
}
