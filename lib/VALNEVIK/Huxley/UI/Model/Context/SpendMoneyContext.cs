/*
 * Loads cash payments into a SpendMoneyContainer for the spend money screen, always through Fill,
 * and keeps the last one in _container. Saving does not use that container. Instead,
 * ProcessContainerObject raises SetContainerContents so the screen fills a fresh one, checks the
 * results it reports, then saves the payment or the recurring template and raises
 * ProcessContainerSuccess. UpdatedId and SavedEventId hold the last saved payment until
 * ResetContainer. Linked documents are rows of the LinkedDocument table, matched to a payment by
 * its UID as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The spend money screen's session: loads payments, reversals, payments from recurring
    /// transactions and from other screens' helper objects with the paying account's balance and
    /// next number; saves the payment the screen puts in the container (posting it), or its
    /// recurring template; and keeps the documents linked to payments in the company file.
    /// </summary>
    public class SpendMoneyContext : UIContext, ISpendMoneyContext
    {
        /// <summary>
        /// The last container loaded. Loads that find nothing leave it unchanged, and
        /// GetContainerObject() builds a new payment only while it is null.
        /// </summary>
        private SpendMoneyContainer _container;

        public SpendMoneyContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public bool SaveWithReset { get; set; }

        /// <summary>When set, saving leaves the supplier card's taxable payments setting as it is.</summary>
        public bool IgnoreExtraCardInfoChanges { get; set; }

        /// <summary>The id and number of the payment saved last.</summary>
        public int? UpdatedId { get; private set; }

        public string SavedEventId { get; private set; }

        private IIntCashPaymentEventService Payments => CreateService<IIntCashPaymentEventService>();

        private ICashPaymentEventTemplateService Templates => CreateService<ICashPaymentEventTemplateService>();

        public ISpendMoneyContainer GetContainerObject()
        {
            return _container ?? (_container = Fill(new SpendMoneyContainer { CashPaymentEvent = Payments.GetNewItem() }));
        }

        public ISpendMoneyContainer GetContainerObject(int cashPaymentId)
        {
            return GetContainerObjectById(cashPaymentId);
        }

        public ISpendMoneyContainer GetContainerObjectById(int cashPaymentId)
        {
            var payment = Payments.GetItemById(cashPaymentId);
            // Only a stored payment gets IsFinanciallyEditable from the service; new and reversed
            // ones keep the container's default.
            return payment == null ? null : _container = Fill(new SpendMoneyContainer { CashPaymentEvent = payment, IsFinanciallyEditable = Payments.IsFinanciallyEditable(payment) });
        }

        public ISpendMoneyContainer GetSpendMoneyContainerById(int cashPaymentId)
        {
            return GetContainerObjectById(cashPaymentId);
        }

        /// <summary>A new payment from the recurring transaction of that id, or null when it or its template is gone.</summary>
        public ISpendMoneyContainer GetContainerObjectByActionId(int actionId)
        {
            var action = CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            // The action's TemplateId names the payment template. A missing action or template
            // returns null without touching the kept container.
            var template = action == null ? null : Templates.GetItemById(action.TemplateId);
            return template == null ? null : _container = Fill(new SpendMoneyContainer
            {
                CashPaymentEvent = Templates.CreateEventFromTemplate(template),
                ActionId = actionId,
                UseCustomNumber = action.UseCustomNumber,
                CustomNumber = action.CustomNumber
            });
        }

        public ISpendMoneyContainer GetReversalContainerObject(int cashPaymentId)
        {
            var payment = Payments.GetItemById(cashPaymentId);
            // Payments.GetReversal builds the reversing payment from the stored one; it is not
            // saved here.
            return payment == null ? null : _container = Fill(new SpendMoneyContainer { CashPaymentEvent = Payments.GetReversal(payment) });
        }

        public ISpendMoneyContainer GetNewContainerObject()
        {
            return _container = Fill(new SpendMoneyContainer { CashPaymentEvent = Payments.GetNewItem() });
        }

        public ISpendMoneyContainer GetNewContainerObject(int accountId)
        {
            var payment = Payments.GetNewItem();
            // Setting the account before Fill lets Fill add its balance and next number.
            payment.AccountId = accountId;
            return _container = Fill(new SpendMoneyContainer { CashPaymentEvent = payment });
        }

        /// <summary>A new payment from the account the helper object names.</summary>
        public ISpendMoneyContainer GetNewContainerObjectBySpendMoneyHelper(ISpendMoneyHelperObject helperObject)
        {
            return GetNewContainerObject(helperObject.EventAccountId);
        }

        public void ResetContainer()
        {
            _container = null;
            // Also clears the saved payment's id and number, so they describe only saves made
            // since the reset.
            UpdatedId = null;
            SavedEventId = null;
        }

        /// <summary>
        /// Has the screen put its payment in a container, stops at errors, lets listeners refuse
        /// warnings, then saves the payment (posting it) or, when editing a recurring template,
        /// the template; the supplier's taxable payments setting follows the payment unless told
        /// to leave it.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new SpendMoneyContainer();
            var args = new SetContainerContentsArgs(container);
            // Listeners put the screen's payment into this new container and add validation
            // results to args. With no listener, the payment stays null and the save returns
            // failure below.
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                // Only the errors go into the exception, and nothing has been saved yet.
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so warnings with no listener still save. A listener sets it
                // false to stop, for example after the user declines.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var payment = container.CashPaymentEvent;
            if (payment == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // In template mode, only the recurring template for ActionId is updated. The payment
            // itself is not saved, and UpdatedId and SavedEventId keep their values.
            if (container.IsInEditTemplateMode)
            {
                Templates.UpdateTemplate(container.ActionId, payment);
            }
            else
            {
                // IsNew picks insert or update, and the payment the service returns replaces the
                // screen's one for everything that follows.
                payment = payment.IsNew ? Payments.InsertItem(payment) : Payments.UpdateItem(payment);
                // The template is refreshed from the saved payment only when the screen asked for
                // it and the payment came from a recurring transaction, that is, ActionId above
                // zero.
                if (container.UpdateTemplateOnSave && container.ActionId > 0)
                {
                    Templates.UpdateTemplate(container.ActionId, payment);
                }
                // Only a card of supplier type is touched. A customer or missing card, or one
                // without buying details, leaves the cards unsaved.
                var supplier = Database.Table<Card>().FirstOrDefault(c => c.Id == payment.CardId && c.Type == CardType.Supplier);
                if (!IgnoreExtraCardInfoChanges && supplier?.BuyingDetails != null)
                {
                    supplier.BuyingDetails.TaxablePaymentsReporting = payment.TaxablePaymentsReporting;
                    Database.Save();
                }
                UpdatedId = payment.Id;
                SavedEventId = payment.EventId;
            }
            // Raised with true on both saving paths, after all writes.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = payment };
        }

        public IConveyLinkedDocumentsContainer GetLinkedDocuments(ISpendMoneyContainer container)
        {
            // Links are matched on the payment's UID as a string. A null container, payment or UID
            // matches no links, which gives null and an empty array.
            var links = LinksOf(container?.CashPaymentEvent?.UID?.ToString()).ToList();
            return new ConveyLinkedDocumentsContainer { LinkedDocument = links.FirstOrDefault(), LinkedDocuments = links.Select(l => l.Document).ToArray() };
        }

        public void LinkDocument(ILinkedDocument toLink)
        {
            // Each link gets its own new Document, with the relationships put into a new list, or
            // an empty one when there are none. The link is saved at once.
            Database.Table<LinkedDocument>().Add(new LinkedDocument
            {
                DocumentId = toLink.DocumentId,
                Document = new Document { DocumentId = toLink.Document?.DocumentId, Relationships = toLink.Document?.Relationships?.ToList() ?? new List<AttachmentRelationship>(), ThumbnailUri = toLink.Document?.ThumbnailUri },
                BusinessEventId = toLink.BusinessEventId,
                BusinessEventLifecycleUid = toLink.BusinessEventLifecycleUid,
                BusinessEventUid = toLink.BusinessEventUid,
                DocType = toLink.DocType
            });
            Database.Save();
        }

        /// <summary>Removes the document's link to the payment; the errors say why when nothing was linked.</summary>
        public IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink)
        {
            var links = Database.Table<LinkedDocument>();
            // Every link of that document to that payment is removed, duplicates included, in a
            // single save.
            var found = links.Where(l => l.DocumentId == toUnlink.DocumentId && l.BusinessEventUid == toUnlink.BusinessEventUid).ToList();
            if (!found.Any())
            {
                return new[] { "The document is not linked to this payment." };
            }
            foreach (var link in found)
            {
                links.Remove(link);
            }
            Database.Save();
            return Enumerable.Empty<string>();
        }

        public IDocument GetDocumentMetadata(string documentId)
        {
            // Searches the links of every payment, not only this one, and returns the first
            // document with that id, or null.
            return Database.Table<LinkedDocument>().Select(l => l.Document).FirstOrDefault(d => d != null && d.DocumentId == documentId);
        }

        public IDictionary<string, int> GetCount(string businessEventUid)
        {
            // The dictionary has one entry, keyed by the UID asked for, holding that UID's number
            // of links; a null UID counts 0.
            return new Dictionary<string, int> { { businessEventUid, LinksOf(businessEventUid).Count() } };
        }

        private IEnumerable<LinkedDocument> LinksOf(string businessEventUid)
        {
            // The null check is inside the filter, so a null UID yields an empty result rather
            // than matching links whose UID is null.
            return Database.Table<LinkedDocument>().Where(l => businessEventUid != null && l.BusinessEventUid == businessEventUid);
        }

        /// <summary>Adds the paying account, its balance and next number (none until the account is known), a new line and the number a reversal would get.</summary>
        private SpendMoneyContainer Fill(SpendMoneyContainer container)
        {
            var accountId = container.CashPaymentEvent?.AccountId;
            container.AccountId = accountId;
            // Balance is null both without an account and when the account id is not in the table.
            container.AccountBalance = accountId.HasValue ? Database.Table<Account>().FirstOrDefault(a => a.Id == accountId.Value)?.CurrentBalance : null;
            container.NextEventId = accountId.HasValue ? Payments.GetNextEventId(accountId.Value) : null;
            // With no account, the reversal number comes from the parameterless GetNextEventId.
            container.LastReverseId = container.NextEventId ?? Payments.GetNextEventId();
            // Every Fill adds a new blank line, replacing any line the container had.
            container.NewEventLine = Payments.GetNewLine();
            return container;
        }
    }
}
