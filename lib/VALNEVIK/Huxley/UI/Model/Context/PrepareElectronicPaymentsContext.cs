/*
 * Serves the prepare electronic payments screen. Fill builds a container from a cash payment, its
 * next electronic payment number, and the payment ids ticked last time, which are kept as a comma
 * list in the company file. ProcessContainerObject raises SetContainerContents so the screen can
 * fill a fresh container, validates it, and sets the paid amount and number. It then saves, builds
 * a bank file into BankFileBuffer when one applies, and clears the stored ticks. OnlineProcess
 * hands a payment to ElectronicPaymentsOnlineClient.Send separately from saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.Services.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The prepare electronic payments screen's session: a new electronic payment (a spend money
    /// from the bank whose lines clear payments made into the electronic clearing account), a
    /// stored one or its reversal, and saving it, which posts it and makes its bank file.
    /// </summary>
    public class PrepareElectronicPaymentsContext : UIContext, IPrepareElectronicPaymentsContext
    {
        /// <summary>
        /// The container last built by Fill. ResetContainer clears it. A successful save does not
        /// replace it.
        /// </summary>
        private IPrepareElectronicPaymentsContainer _container;

        public PrepareElectronicPaymentsContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// Holds the bank file of the last save. It stays null when no save was made or no file
        /// applied.
        /// </summary>
        public byte[] BankFileBuffer { get; private set; }

        private IIntCashPaymentEventService Payments => CreateService<IIntCashPaymentEventService>();

        public IPrepareElectronicPaymentsContainer GetContainerObject()
        {
            return _container;
        }

        public IPrepareElectronicPaymentsContainer GetContainerObject(int cashPaymentId)
        {
            var payment = Payments.GetItemById(cashPaymentId);
            return payment == null ? null : _container = Fill(payment);
        }

        public IPrepareElectronicPaymentsContainer GetReversalContainerObject(int cashPaymentId)
        {
            var payment = Payments.GetItemById(cashPaymentId);
            return payment == null ? null : _container = Fill(Payments.GetReversal(payment));
        }

        public IPrepareElectronicPaymentsContainer GetNewContainerObject()
        {
            var payment = Payments.GetNewItem();
            // New electronic payments start as tax inclusive.
            payment.IsTaxInclusive = true;
            return _container = Fill(payment);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public IDictionary<int, ICashPaymentEventElectronicPaymentLine> GetNewLinesBySelectedIds(List<Tuple<ElectronicPaymentTypes, int, int, decimal>> selected)
        {
            // Item2 is the key, and the whole tuple goes to ElectronicPaymentLines.NewLine. Two
            // entries with the same Item2 make ToDictionary throw.
            return selected.ToDictionary(s => s.Item2, s => ElectronicPaymentLines.NewLine(s.Item1, s.Item2, s.Item3, s.Item4));
        }

        /// <summary>Keeps the ticked payments' ids in the company file, to be ticked again next time.</summary>
        public void StoreSelectedRowsToCompanyProperty(string selectedIds)
        {
            // A null or empty value clears the stored ticks, and Fill then reads an empty list.
            Database.Single<ElectronicPaymentSelection>().EventIds = selectedIds;
            Database.Save();
        }

        public PurplePayResponse OnlineProcess(string accessToken, ICashPaymentEvent paymentEvent, DateTime bankProcessingDate, DateTime systemProcessingDate)
        {
            return ElectronicPaymentsOnlineClient.Send(accessToken, paymentEvent, bankProcessingDate, systemProcessingDate);
        }

        /// <summary>Has the screen put its payment in a container, stops at errors, lets listeners refuse warnings, then saves (posts) it for the total of its lines and makes its bank file; the ticks kept are cleared.</summary>
        public SaveResult ProcessContainerObject()
        {
            // Cleared first, so an exception, a refused warning or a missing payment never leaves
            // the previous save's file behind.
            BankFileBuffer = null;
            var container = new PrepareElectronicPaymentsContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                // Errors throw with only the error results. After warnings, Proceed starts as
                // true, so the save goes on unless a listener turns it off.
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
            var payment = container.CashPayment;
            if (payment == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // The paid amount always follows the lines. Lines of 40 and 60 give 100, whatever
            // amount was set before.
            payment.PaidAmount = payment.Lines.Sum(l => l.Amount);
            // A number is drawn only for a new payment the screen left without one, so a number
            // the user typed is kept.
            if (payment.IsNew && string.IsNullOrEmpty(payment.EventId))
            {
                payment.EventId = Payments.GetNextElectronicPaymentEventId();
            }
            payment = payment.IsNew ? Payments.InsertItem(payment) : Payments.UpdateItem(payment);
            var paymentsService = CreateService<IPaymentsService>();
            // A bank file is built only when the saved payment has bank formats and pays more than
            // zero. It is dated with the container's date.
            if (paymentsService.GetBankFormatOptions(payment).Any() && payment.PaidAmount > 0)
            {
                BankFileBuffer = paymentsService.CreateBankFile(payment, container.DateOccurred);
            }
            // The stored ticks are cleared after the save, so the next screen opens with nothing
            // ticked.
            StoreSelectedRowsToCompanyProperty(null);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = payment };
        }

        private PrepareElectronicPaymentsContainer Fill(ICashPaymentEvent payment)
        {
            var stored = Database.Single<ElectronicPaymentSelection>().EventIds;
            // The stored ids are split on commas, so "4,9" gives [4, 9]. A part that is not a
            // number makes int.Parse throw.
            return new PrepareElectronicPaymentsContainer { CashPayment = payment, CashPaymentNextEventId = Payments.GetNextElectronicPaymentEventId(), PreviouslySelectedIds = string.IsNullOrEmpty(stored) ? new List<int>() : stored.Split(',').Select(int.Parse).ToList() };
        }
    }
}
