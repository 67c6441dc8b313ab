/*
 * Builds containers for a transfer-money screen and saves what the screen fills in. Each loader
 * reads through the transfer or template service and stamps the next event number. Saving runs in
 * a fixed order. The screen fills an empty container through SetContainerContents, and errors
 * throw. Warnings may cancel the save through ProcessValidationMessages. Then the transfer or
 * template is written and ProcessContainerSuccess fires.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The transfer money screen's session: loads transfers, reversals and transfers from
    /// recurring templates, and saves the transfer the screen puts in the container (or, when
    /// editing a template, the template).
    /// </summary>
    public class TransferMoneyEventContext : UIContext, ITransferMoneyEventContext
    {
        public TransferMoneyEventContext(IUIContext context) : base(context)
        {
        }

        /// <summary>
        /// Raised with an empty container that the handler must fill; the handler also adds its
        /// validation results to the args.
        /// </summary>
        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        /// <summary>
        /// Raised only when there are results but no errors; a handler cancels the save by setting
        /// Proceed to false.
        /// </summary>
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>The id of the transfer saved last.</summary>
        public int? SavedTransferMoneyId { get; private set; }

        /// <summary>
        /// Each access calls CreateService again; no service is kept on the context.
        /// </summary>
        private ITransferMoneyEventService Transfers => CreateService<ITransferMoneyEventService>();

        private ITransferMoneyTemplateService Templates => CreateService<ITransferMoneyTemplateService>();

        /// <summary>A container with the next transfer number and no transfer.</summary>
        public ITransferMoneyEventContainer GetContainerObject()
        {
            return new TransferMoneyEventContainer { NextEventId = Transfers.GetNextEventId() };
        }

        /// <summary>
        /// Returns null when the service finds no transfer for the id; otherwise the service
        /// decides whether the loaded transfer can still change financially.
        /// </summary>
        public ITransferMoneyEventContainer GetContainerObject(int transferId)
        {
            var transfer = Transfers.GetItemById(transferId);
            return transfer == null ? null : new TransferMoneyEventContainer
            {
                TransferMoneyEvent = transfer,
                IsFinanciallyEditable = Transfers.IsFinanciallyEditable(transfer),
                NextEventId = Transfers.GetNextEventId()
            };
        }

        /// <summary>A new transfer from the recurring template of that action id, or null when there is no such template.</summary>
        public ITransferMoneyEventContainer GetContainerObjectByActionId(int actionId)
        {
            var template = Templates.GetTemplate(actionId);
            if (template == null)
            {
                return null;
            }
            var transfer = Templates.CreateEventFromTemplate(template);
            // The copy gets no event id and today's date, so the template's number and date don't
            // carry into the new transfer.
            transfer.EventId = null;
            transfer.TransferDate = DateTime.Today;
            // First throws InvalidOperationException when no action row has this id, so a template
            // without its action row fails here instead of returning null.
            var action = Database.Table<Data.CreateFromTemplateAction>().First(a => a.Id == actionId);
            return new TransferMoneyEventContainer
            {
                TransferMoneyEvent = transfer,
                NextEventId = Transfers.GetNextEventId(),
                UseCustomNumber = action.UseCustomNumber,
                CustomNumber = action.CustomNumber,
                ActionId = actionId
            };
        }

        /// <summary>
        /// Null when no transfer has the id; otherwise the service builds the reversal, and
        /// IsFinanciallyEditable is left unset.
        /// </summary>
        public ITransferMoneyEventContainer GetReversalContainerObject(int transferId)
        {
            var transfer = Transfers.GetItemById(transferId);
            return transfer == null ? null : new TransferMoneyEventContainer
            {
                TransferMoneyEvent = Transfers.GetReversal(transfer),
                NextEventId = Transfers.GetNextEventId()
            };
        }

        public ITransferMoneyEventContainer GetNewContainerObject()
        {
            return new TransferMoneyEventContainer { TransferMoneyEvent = Transfers.GetNewItem(), NextEventId = Transfers.GetNextEventId() };
        }

        public void ResetContainer()
        {
            SavedTransferMoneyId = null;
        }

        /// <summary>Has the screen put its transfer in a container, stops at errors, then saves it (posting it) or its template.</summary>
        public SaveResult ProcessContainerObject()
        {
            // Everything saved comes from what the SetContainerContents handler puts in this
            // container.
            var container = new TransferMoneyEventContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Errors stop the save before any prompt; only the error results go into the
            // exception.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so with no subscriber the warnings are passed over and the
                // save goes on.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var transfer = container.TransferMoneyEvent;
            // A handler that left no transfer ends the save unsuccessfully without the success
            // event.
            if (transfer == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // Template edits write to the template of ActionId and leave SavedTransferMoneyId as
            // it was.
            if (container.IsInEditTemplateMode)
            {
                Templates.UpdateTemplate(container.ActionId, transfer);
            }
            else
            {
                // IsNew picks insert or update; the returned transfer replaces the local one, so
                // SavedObject and the id reflect what the service stored.
                transfer = transfer.IsNew ? Transfers.InsertItem(transfer) : Transfers.UpdateItem(transfer);
                SavedTransferMoneyId = transfer.Id;
            }
            // Raised only after a write; every early return above skips it.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = transfer };
        }
    }
}
