using System;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>
    /// The pay superannuation screen's session: reads the superannuation recorded pays accrued and
    /// no payment has paid, and records the payment the screen puts in the container. A file
    /// registered with the super payment service sends a new payment (not a reversal) to it as a batch first,
    /// signed in with the container's token, and keeps the batch; any other file records the
    /// payment only in the file (paid outside the service).
    /// </summary>
    public class PaySuperannuationContext : UIContext, IPaySuperannuationContext
    {
        private PaySuperannuationContainer _container;

        public PaySuperannuationContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public IPaySuperBatchPayment BatchPayment { get; private set; }

        private PaySuperannuationEventService Payments => new PaySuperannuationEventService(Database);

        public IPaySuperannuationContainer GetContainerObject()
        {
            return _container ?? new PaySuperannuationContainer();
        }

        public IPaySuperannuationContainer GetNewContainerObject()
        {
            BatchPayment = null;
            return _container = new PaySuperannuationContainer { NextEventId = Payments.GetNextEventId(), PaySuperannuationSummaryList = Payments.GetUnpaidSuperannuation() };
        }

        public IPaySuperannuationContainer GetContainerObject(int paySuperannuationEventId)
        {
            var payment = (PaySuperannuationEvent)Payments.GetItemById(paySuperannuationEventId);
            if (payment == null)
            {
                return null;
            }
            payment.IsFinanciallyEditable = Payments.IsFinanciallyEditable(payment);
            var batch = Database.Table<BatchPayment>().FirstOrDefault(b => b.PaySuperRecordId == payment.Id);
            BatchPayment = batch == null ? null : Batch(batch.BatchPaymentId, payment.Id, batch.Status);
            return _container = new PaySuperannuationContainer { PaySuperannuationEvent = payment, NextEventId = Payments.GetNextEventId(), PaySuperannuationSummaryList = Payments.GetPaidSuperannuation(payment) };
        }

        public bool TryGetLookupObjectWithRefresh<T>(int id, out T value) where T : class, ILookupKey
        {
            return TryGetLookupObject(id, out value);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>The journal the payment would post, as one transaction.</summary>
        public IJournalTransaction RecapJournalTransaction(IPaySuperannuationContainer container)
        {
            var service = Payments;
            var lines = service.PreviewEvent(service.Record(container.PaySuperannuationEvent)).Cast<JournalTransaction>().ToList();
            return new JournalTransactionGroup(lines, container.PaySuperannuationEvent.DateOccurred, container.PaySuperannuationEvent.Memo, "CD");
        }

        /// <summary>Sends the authorisation under way (the user's token, then the code sent to the user) to the super payment service and keeps the status it answers.</summary>
        public void AuthorisePayment()
        {
            var authorisation = BatchPayment.CurrentAuthorisation;
            var status = SuperService(authorisation.AuthenticationToken).AuthoriseBatchPayment(BatchPayment.BatchPaymentId.Value, authorisation.AuthorisationCode);
            BatchPayment.BatchPaymentStatus = status;
            Database.Table<BatchPayment>().Single(b => b.BatchPaymentId == BatchPayment.BatchPaymentId).Status = status;
            Database.Save();
        }

        /// <summary>Asks the super payment service what it finds wrong with the batch; its findings are thrown as validation results.</summary>
        public void GetBatchValidationError(IGetBatchValidationContainer container)
        {
            var results = SuperService(container.AuthenticationToken).GetBatchValidationResults(container.BatchPaymentId.Value).ToList();
            if (results.Any())
            {
                throw new HuxleyValidationException(results);
            }
        }

        /// <summary>Has the screen put its payment in a container, stops at errors, lets listeners refuse warnings, sends a new payment as a batch when the file is registered for it (asked of the super payment service while its settings say not), and records it.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new PaySuperannuationContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            if (container.PaySuperannuationEvent == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            var service = Payments;
            var payment = service.Record(container.PaySuperannuationEvent);
            IBatchPaymentStatusProjection sent = null;
            if (payment.IsNew && !payment.IsReversal && (Database.Single<CompanySettings>().SuperStatus == LiveSuperServiceRegisterStatus.Registered || CreateService<IPaySuperannuationContainerService>(false).CheckAndUpdateLiveSuperRegistrationStatus() == LiveSuperServiceRegisterStatus.Registered))
            {
                service.Check(payment);
                sent = SuperService(container.AuthenticationToken).SubmitBatchPayment(payment);
            }
            payment = (PaySuperannuationEvent)(payment.IsNew ? service.InsertItem(payment) : service.UpdateItem(payment));
            if (sent != null)
            {
                Database.Table<BatchPayment>().Add(new BatchPayment { Id = Database.NextId<BatchPayment>(), BatchPaymentId = sent.BatchPaymentId, PaySuperRecordId = payment.Id, DateOccurred = payment.DateOccurred, EventIdentifier = payment.EventId, Amount = payment.Lines.Sum(l => l.Amount.Value), Status = sent.Status });
                Database.Save();
            }
            BatchPayment = Batch(sent?.BatchPaymentId, payment.Id, sent?.Status);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = payment };
        }

        private static IPaySuperBatchPayment Batch(Guid? batchPaymentId, int paySuperRecordId, BatchPaymentStatus status)
        {
            var batch = ARLiveDynamicType<IPaySuperBatchPayment>.NewInstance();
            batch.BatchPaymentId = batchPaymentId;
            batch.PaySuperRecordId = paySuperRecordId;
            batch.BatchPaymentStatus = status;
            return batch;
        }

        private MSuperService SuperService(string authenticationToken)
        {
            return new MSuperService(new UIConfig().LiveSuperBrowserUrl, Database.Application.Version) { CdfId = Database.Licence.DataFileGuid, AuthenticationToken = authenticationToken };
        }
    }
}
