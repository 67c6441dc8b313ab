/*
 * Declares the pay employee screen's context. It loads the kept, stored or reversal container of a
 * pay event and saves it through the container process. It also reports single touch payroll
 * registration, gives a pay run's status, and sends all pay events, the last two needing an auth
 * token.
 */
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPayEmployeeContext : IUIContext, IUIContainerProcessContext
    {
        IPayEmployeeContainer GetContainerObject();
        IPayEmployeeContainer GetContainerObject(int employeePaymentEventId);
        IPayEmployeeContainer GetReversalContainerObject(int employeePaymentEventId);
        /// <summary>
        /// Takes the pay event's id and the auth token, and returns the status of that pay run.
        /// </summary>
        StpPayRunStatus GetStpPayRunStatus(int employeePaymentEventId, string authToken);
        SendPayEventsResult SendAllPayEvents(string authToken);
        bool IsStpRegistered { get; }
    }
}
