/*
 * Serves the pay employee screen. The Get methods build a PayEmployeeContainer through Fill and
 * keep it in _container. ProcessContainerObject runs the other way: it raises SetContainerContents
 * so the screen can fill a fresh container, checks the validation results, saves the pay and
 * rebuilds the container from what was saved. Single Touch Payroll calls go to
 * SingleTouchPayrollReportingServer with the caller's auth token.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The pay employee screen's session: loads a recorded pay (or a reversal of it) with its
    /// employee and the paying account, and saves the pay the screen puts in the container.
    /// </summary>
    public class PayEmployeeContext : UIContext, IPayEmployeeContext
    {
        /// <summary>
        /// The container last built by a Get method or by a successful save. ResetContainer clears
        /// it.
        /// </summary>
        private PayEmployeeContainer _container;

        public PayEmployeeContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// False when the company property is missing or has no value.
        /// </summary>
        public bool IsStpRegistered => CreateService<ICompanyPropertyService>(false).GetProperty(KnownCompanyProperty.StpRegistered)?.Value ?? false;

        /// <summary>
        /// A new service over the same database on every access, so nothing is cached between
        /// calls.
        /// </summary>
        private EmployeePaymentEventService Payments => new EmployeePaymentEventService(Database);

        public IPayEmployeeContainer GetContainerObject()
        {
            return _container;
        }

        public IPayEmployeeContainer GetContainerObject(int employeePaymentEventId)
        {
            var payment = Payments.GetItemById(employeePaymentEventId);
            // A stored pay keeps its own EventId as the next event number shown.
            return payment == null ? null : _container = Fill(payment, payment.EventId);
        }

        public IPayEmployeeContainer GetReversalContainerObject(int employeePaymentEventId)
        {
            var payment = Payments.GetItemById(employeePaymentEventId);
            // The reversal is built from the stored pay and takes the next number from the
            // reversal sequence.
            return payment == null ? null : _container = Fill(Payments.GetReversal(payment), Payments.GetNextReversalEventId());
        }

        /// <summary>The status of the pay run's report is held by the payroll reporting server.</summary>
        public StpPayRunStatus GetStpPayRunStatus(int employeePaymentEventId, string authToken)
        {
            // When the pay is not found, Guid.Empty is sent as the pay run id.
            return SingleTouchPayrollReportingServer.GetPayRunStatus(authToken, Payments.GetItemById(employeePaymentEventId)?.PayRunId ?? Guid.Empty);
        }

        public SendPayEventsResult SendAllPayEvents(string authToken)
        {
            // Every pay in the file is lodged, not only the selected one. The result reports
            // success whenever Lodge returns without throwing.
            SingleTouchPayrollReportingServer.Lodge(authToken, Database.Id, Database.FindAll<IEmployeePaymentEvent>().ToList());
            return new SendPayEventsResult { IsSuccess = true };
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>Has the screen put its pay in a container, stops at errors, lets listeners refuse warnings, and saves it (a reversal as a new pay).</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new PayEmployeeContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Any error stops the save with an exception that carries only the errors. Warnings
            // alone go on to the next check.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts as true, so with no listener attached, or with one that leaves it
                // alone, the save goes ahead after warnings.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var payment = container.EmployeePaymentEvent;
            // A screen that put no pay into the container gets a failed result, and nothing is
            // written.
            if (payment == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // After the save, the container is rebuilt from the saved pay, so ids and flags match
            // what is stored.
            payment = payment.IsNew ? Payments.InsertItem(payment) : Payments.UpdateItem(payment);
            _container = Fill(payment, payment.EventId);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = payment };
        }

        private PayEmployeeContainer Fill(IEmployeePaymentEvent payment, string nextEventId)
        {
            // A missing account leaves AccountBalance null instead of failing.
            var account = Database.FindById<Account>(payment.AccountId);
            return new PayEmployeeContainer
            {
                EmployeePaymentEvent = payment,
                IsFinancialEditable = Payments.IsFinanciallyEditable(payment),
                IsJournalTransactionHasReconciled = payment.Id != 0 && CreateService<IPresentationService>(false).JournalTransactionHasReconciledLineItemByBusinessEventId(payment.Id),
                Employee = Database.Copy(Database.FindById<Card>(payment.EmployeeId)),
                AccountBalance = account == null ? null : new AccountBalance { AccountId = account.Id, CurrentBalance = account.CurrentBalance },
                NextEventId = nextEventId,
            };
        }
    }
}
