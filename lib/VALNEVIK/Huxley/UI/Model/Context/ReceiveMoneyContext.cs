/*
 * Backs the receive money screen. Each loader builds a ReceiveMoneyContainer for a stored receipt,
 * its reversal, a recurring transaction's template or a blank receipt, then runs it through Fill
 * and keeps it as the current container. Saving works the other way: ProcessContainerObject hands
 * an empty container to the SetContainerContents listeners, which fill it and report validation
 * results. Errors throw, warnings go to ProcessValidationMessages listeners who may stop the save,
 * and ProcessContainerSuccess is raised after a save. UpdatedId and SavedEventId hold the last
 * saved receipt until ResetContainer clears them with the container.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The receive money screen's session: loads receipts, reversals and receipts from recurring
    /// transactions with the receiving account's balance and the next number, and saves the
    /// receipt the screen puts in the container (posting it), or its recurring template.
    /// </summary>
    public class ReceiveMoneyContext : UIContext, IReceiveMoneyContext
    {
        /// <summary>
        /// The container built last; the parameterless GetContainerObject returns it until
        /// ResetContainer clears it, and the other loaders replace it when they find their record.
        /// </summary>
        private IReceiveMoneyContainer _container;

        public ReceiveMoneyContext(IUIContext context) : base(context)
        {
        }

        /// <summary>
        /// The only way the screen supplies the receipt to save: without a listener the container
        /// stays empty, its receipt is null and ProcessContainerObject returns a failed result.
        /// </summary>
        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public bool SaveWithReset { get; set; }

        /// <summary>The id and number of the receipt saved last.</summary>
        public int? UpdatedId { get; private set; }

        public string SavedEventId { get; private set; }

        private IIntCashReceiptEventService Receipts => CreateService<IIntCashReceiptEventService>();

        private ICashReceiptEventTemplateService Templates => CreateService<ICashReceiptEventTemplateService>();

        public IReceiveMoneyContainer GetContainerObject()
        {
            // A blank container is built and filled only on the first call or after a reset; later
            // calls return the same instance, even one set by another loader.
            return _container ?? (_container = Fill(new ReceiveMoneyContainer()));
        }

        public IReceiveMoneyContainer GetContainerObject(int cashReceiptId)
        {
            var receipt = Receipts.GetItemById(cashReceiptId);
            // An unknown id returns null and keeps the current container.
            return receipt == null ? null : _container = Fill(new ReceiveMoneyContainer { CashReceiptEvent = receipt, IsFinanciallyEditable = Receipts.IsFinanciallyEditable(receipt) });
        }

        /// <summary>A new receipt from the recurring transaction of that id, or null when it or its template is gone.</summary>
        public IReceiveMoneyContainer GetContainerObjectByActionId(int actionId)
        {
            var action = CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            var template = action == null ? null : Templates.GetItemById(action.TemplateId);
            // A missing action or template returns null without touching _container; ActionId ties
            // a later save back to the template.
            return template == null ? null : _container = Fill(new ReceiveMoneyContainer { CashReceiptEvent = Templates.CreateEventFromTemplate(template), ActionId = actionId, CreateFromTemplateAction = action });
        }

        public IReceiveMoneyContainer GetReversalContainerObject(int cashReceiptId)
        {
            var receipt = Receipts.GetItemById(cashReceiptId);
            return receipt == null ? null : _container = Fill(new ReceiveMoneyContainer { CashReceiptEvent = Receipts.GetReversal(receipt) });
        }

        /// <summary>A new receipt into the given account, or made from the given recurring transaction.</summary>
        public IReceiveMoneyContainer GetNewContainerObject(IReceiveMoneyResetParameters resetParameters)
        {
            // The cast is needed because the loader returns the interface; a missing action or
            // template gives null, so a new receipt is made below.
            var container = resetParameters.ActionId > 0 ? GetContainerObjectByActionId(resetParameters.ActionId) as ReceiveMoneyContainer : null;
            container = container ?? new ReceiveMoneyContainer { CashReceiptEvent = Receipts.GetNewItem() };
            // The reset parameters' account is used only when the receipt has none, so an account
            // taken from a template is kept.
            if (resetParameters.AccountId.HasValue && container.CashReceiptEvent.AccountId == null)
            {
                container.CashReceiptEvent.AccountId = resetParameters.AccountId;
            }
            container.ResetParameters = resetParameters;
            // Fill runs after the account is set, so the balance shown is that account's.
            return _container = Fill(container);
        }

        public void ResetContainer()
        {
            _container = null;
            // Cleared with the container so a later screen does not see the previous save's id and
            // number.
            UpdatedId = null;
            SavedEventId = null;
        }

        /// <summary>
        /// Has the screen put its receipt in a container, stops at errors, lets listeners refuse
        /// warnings, then saves the receipt (posting it) or, when editing a recurring template,
        /// the template; the customer's payment details are updated when asked.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new ReceiveMoneyContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Any error stops the save with an exception carrying only the errors; warnings alone
            // fall through.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so with no listener, or one that leaves it, the warnings
                // are accepted and the save goes on.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var receipt = container.CashReceiptEvent;
            if (receipt == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // In template edit mode only the template is updated: the receipt is not posted and
            // UpdatedId and SavedEventId keep their old values.
            if (container.IsInEditTemplateMode)
            {
                Templates.UpdateTemplate(container.ActionId, receipt);
            }
            else
            {
                // The receipt the service returns replaces the local one, so the template update,
                // the card details and UpdatedId below use the saved receipt.
                receipt = receipt.IsNew ? Receipts.InsertItem(receipt) : Receipts.UpdateItem(receipt);
                if (container.UpdateTemplateOnSave && container.ActionId > 0)
                {
                    Templates.UpdateTemplate(container.ActionId, receipt);
                }
                // The card's payment details are overwritten with the receipt's banking details
                // and saved at once; a card that is not found is skipped.
                if (container.UpdatePaymentDetails && receipt.CardId.HasValue)
                {
                    var card = Database.Table<Data.Card>().FirstOrDefault(c => c.Id == receipt.CardId.Value);
                    if (card != null)
                    {
                        card.PaymentDetails = receipt.PaymentBankingDetails;
                        Database.Save();
                    }
                }
                UpdatedId = receipt.Id;
                SavedEventId = receipt.EventId;
            }
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = receipt };
        }

        /// <summary>Adds the next number, the payment methods and the receiving account's balance.</summary>
        private ReceiveMoneyContainer Fill(ReceiveMoneyContainer container)
        {
            container.NextEventId = Receipts.GetNextEventId();
            container.AllPaymentMethods = CreateService<IPaymentMethodService>().GetAllItems().ToList();
            var accountId = container.CashReceiptEvent?.AccountId;
            // Null when the receipt has no account or that account is not found.
            container.AccountBalance = accountId.HasValue ? Database.Table<Data.Account>().FirstOrDefault(a => a.Id == accountId.Value)?.CurrentBalance : null;
            return container;
        }
    }
}
