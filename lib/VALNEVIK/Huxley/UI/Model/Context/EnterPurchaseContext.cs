using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the enter purchases screen: loads quotes and bills (new, stored, reversed,
    /// converted from a quote or an order, from a recurring schedule or its template) with what
    /// the screen needs, and records the one the screen puts in the container: the purchase
    /// itself (a bill posts), what is paid on it now, and the quote or order it converts.
    /// </summary>
    public class EnterPurchaseContext : UIContext, IEnterPurchaseContext
    {
        private IPurchaseContainer _container;

        public EnterPurchaseContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public EnterPurchasesFormType FormType { get; set; }

        /// <summary>The order the bill started on this screen is made from, until that bill is recorded.</summary>
        private int? _orderBeingConverted;

        public bool SaveWithReset { get; set; }

        public int SavedId { get; private set; }

        public int SavedCardId { get; private set; }

        public Guid SavedPurchaseUid { get; private set; }

        public string SavedEventId { get; private set; }

        private IIntPurchaseEventService Bills => CreateService<IIntPurchaseEventService>();

        private IIntPurchaseQuoteService Quotes => CreateService<IIntPurchaseQuoteService>();

        private IIntPurchaseOrderService Orders => CreateService<IIntPurchaseOrderService>();

        public IPurchaseContainer GetContainerObject()
        {
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public IPurchaseBillContainer GetPurchaseBillContainerById(int purchaseEventId)
        {
            return GetPurchaseBillContainerById(purchaseEventId, false, false, 0);
        }

        /// <summary>The stored bill of that id (or the recurring bill template of the action), or null; a reversal of it is a new bill, never reconciled.</summary>
        public bool IsATest { get; set; }

        public IUICompanyPreferences HuxleyCompanyPreferences => CompanyPreferences;

        public IDictionary<int, T> GetCachedItemMap<T>() where T : class
        {
            IEnumerable<T> rows;
            TryGetLookupData(out rows);
            var map = new Dictionary<int, T>();
            foreach (var row in rows)
            {
                var key = row as VALNEVIK.Huxley.Presentation.API.PresentationEntities.ILookupKey;
                var record = row as VALNEVIK.Huxley.API.Core.IBusinessObject;
                var id = key != null ? key.Id : record != null ? record.Id : (int?)null;
                if (id.HasValue && !map.ContainsKey(id.Value))
                {
                    map.Add(id.Value, row);
                }
            }
            return map;
        }

        public IPurchaseBillContainer GetPurchaseBillContainerById(int purchaseEventId, bool inReversalMode, bool isTemplate, int actionId = 0)
        {
            if (isTemplate)
            {
                var templates = CreateService<IPurchaseEventTemplateService>();
                var template = Template(templates, actionId);
                return template == null ? null : Fill(new PurchaseBillContainer { TemplateSource = template, PurchaseEvent = templates.CreateEventFromTemplate(template), IsInEditTemplateMode = true, ActionId = actionId });
            }
            var stored = Database.Table<PurchaseEvent>().FirstOrDefault(b => b.Id == purchaseEventId);
            if (stored == null)
            {
                return null;
            }
            var bill = Bills.GetItemById(purchaseEventId);
            return Fill(new PurchaseBillContainer
            {
                PurchaseEvent = inReversalMode ? Bills.GetReversal(bill) : bill,
                IsReconciled = !inReversalMode && stored.PostedLines.Any(l => l.IsReconciled),
                IsFinanciallyEditable = inReversalMode || Bills.IsFinanciallyEditable(bill)
            });
        }

        /// <summary>A new bill: blank (for the supplier given), from a schedule, or converting the quote or order the parameters name.</summary>
        public IPurchaseBillContainer GetCompositeObjectNewPurchaseBillContainer(IPurchaseEventResetParameters parameters)
        {
            var container = new PurchaseBillContainer { ResetParameters = parameters };
            switch (parameters.PurchaseBillLoadAction)
            {
                case PurchaseBillLoadAction.LoadFromSchedule:
                    var templates = CreateService<IPurchaseEventTemplateService>();
                    var template = Template(templates, parameters.ReferenceId);
                    container.PurchaseEvent = template == null ? null : templates.CreateEventFromTemplate(template);
                    container.UpdateTemplateOnSave = template?.SaveChanges == true;
                    break;
                case PurchaseBillLoadAction.LoadFromQuote:
                    container.ConvertedFromQuote = parameters.ReferenceObject as IPurchaseQuote ?? Quotes.GetItemById(parameters.ReferenceId);
                    container.PurchaseEvent = container.ConvertedFromQuote == null ? null : Convert(Bills.GetNewItem(), container.ConvertedFromQuote);
                    break;
                case PurchaseBillLoadAction.LoadFromOrder:
                    container.ConvertedFromOrder = parameters.ReferenceObject as IPurchaseOrder ?? Orders.GetItemById(parameters.ReferenceId);
                    _orderBeingConverted = container.ConvertedFromOrder?.Id;
                    container.PurchaseEvent = container.ConvertedFromOrder == null ? null : Convert(Bills.GetNewItem(), container.ConvertedFromOrder);
                    container.ReceiveItemEvent = container.ConvertedFromOrder == null ? null : Database.FindAll<IReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == container.ConvertedFromOrder.Id);
                    break;
                default:
                    container.PurchaseEvent = Bills.GetNewItem();
                    container.PurchaseEvent.LayoutType = parameters.SessionLayout;
                    container.PurchaseEvent.CardId = parameters.CardId;
                    break;
            }
            if (parameters.CardId.HasValue)
            {
                ICardLookup card;
                container.CreateFromCard = TryGetLookupObject(parameters.CardId.Value, out card) ? card : null;
            }
            return Fill(container);
        }

        public IPurchaseQuoteContainer GetPurchaseQuoteContainerById(int purchaseQuoteId, bool isTemplate, int actionId)
        {
            if (isTemplate)
            {
                var templates = CreateService<IPurchaseQuoteTemplateService>();
                var template = Template(templates, actionId);
                return template == null ? null : Fill(new PurchaseQuoteContainer { TemplateSource = template, PurchaseQuote = templates.CreateEventFromTemplate(template), IsInEditTemplateMode = true, ActionId = actionId });
            }
            var quote = Quotes.GetItemById(purchaseQuoteId);
            return quote == null ? null : Fill(new PurchaseQuoteContainer { PurchaseQuote = quote });
        }

        /// <summary>A new quote: blank for the supplier given, or from a schedule.</summary>
        public IPurchaseQuoteContainer GetCompositeObjectNewPurchaseQuoteContainer(IPurchaseQuoteResetParameters parameters)
        {
            var container = new PurchaseQuoteContainer { ResetParameters = parameters };
            if (parameters.LoadRecurring)
            {
                var templates = CreateService<IPurchaseQuoteTemplateService>();
                var template = Template(templates, parameters.ActionId);
                container.PurchaseQuote = template == null ? null : templates.CreateEventFromTemplate(template);
            }
            else
            {
                container.PurchaseQuote = Quotes.GetNewItem();
                container.PurchaseQuote.CardId = parameters.CardId;
            }
            return Fill(container);
        }

        public void UpdateContainerWithSelectedCardInfo(int cardId)
        {
            if (_container == null)
            {
                return;
            }
            _container.SelectedSupplier = Supplier(cardId);
            _container.SupplierAssingedCurrency = Currency(_container.SelectedSupplier);
        }

        public int? GetDefaultLocationId()
        {
            var locations = Database.Table<Location>();
            return (locations.FirstOrDefault(l => l.IsPrimary) ?? locations.FirstOrDefault())?.Id;
        }

        public IConveyLinkedDocumentsContainer GetLinkedDocuments(IPurchaseBillContainer container)
        {
            var links = LinksOf(container?.PurchaseEvent?.UID?.ToString()).ToList();
            return new ConveyLinkedDocumentsContainer { LinkedDocument = links.FirstOrDefault(), LinkedDocuments = links.Select(l => l.Document).ToArray() };
        }

        public void LinkDocument(ILinkedDocument toLink)
        {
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

        /// <summary>Removes the document's link to the bill; the errors say why when nothing was linked.</summary>
        public IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink)
        {
            var links = Database.Table<LinkedDocument>();
            var found = links.Where(l => l.DocumentId == toUnlink.DocumentId && l.BusinessEventUid == toUnlink.BusinessEventUid).ToList();
            if (!found.Any())
            {
                return new[] { "The document is not linked to this bill." };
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
            return Database.Table<LinkedDocument>().Select(l => l.Document).FirstOrDefault(d => d != null && d.DocumentId == documentId);
        }

        /// <summary>
        /// Has the screen put its purchase in a container, stops at errors, lets listeners refuse
        /// warnings, then records the purchase with what goes with it.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            IPurchaseContainer container = FormType == EnterPurchasesFormType.Quote ? (IPurchaseContainer)new PurchaseQuoteContainer() : new PurchaseBillContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            args.ValidationResults.AddRange(Check(container));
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
            var quote = container as PurchaseQuoteContainer;
            var bill = container as PurchaseBillContainer;
            IPurchaseBase saved = quote != null ? (quote.PurchaseQuote == null ? null : Record(quote)) : bill.PurchaseEvent == null ? null : Record(bill);
            if (saved == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            SavedId = saved.Id;
            SavedPurchaseUid = saved.UID ?? Guid.Empty;
            SavedEventId = saved.EventId;
            SavedCardId = saved.CardId ?? 0;
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = saved };
        }

        /// <summary>
        /// The checks the purchase's service makes when it is recorded (so warnings, such as a
        /// supplier invoice number already used, can be confirmed first), and for a bill what is
        /// paid now against what it comes to.
        /// </summary>
        private IEnumerable<IUIValidationResult> Check(IPurchaseContainer container)
        {
            var quote = container as PurchaseQuoteContainer;
            var bill = container as PurchaseBillContainer;
            var template = quote != null ? quote.IsInEditTemplateMode : bill.IsInEditTemplateMode;
            var purchase = (Purchase)(object)quote?.PurchaseQuote ?? (Purchase)(object)bill?.PurchaseEvent;
            if (purchase == null || template)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }
            var prepared = Database.Copy(purchase);
            PurchaseRules.Prepare(Database, prepared, quote != null ? Database.Table<PurchaseQuote>().Cast<Purchase>() : Database.Table<PurchaseEvent>().Cast<Purchase>());
            var validator = (IValidator)(quote != null ? (object)Quotes : Bills);
            var results = validator.Validate(prepared, Enumerable.Empty<string>()).ToList();
            if (bill != null && bill.PaidToday != 0 && bill.PaidToday + prepared.AmountPaid > prepared.TotalAmount)
            {
                results.Add(new ValidationResult(Severity.Error, "PaidToday", string.Format("The payment of {0:N2} is more than the {1:N2} the bill comes to.", bill.PaidToday, prepared.TotalAmount - prepared.AmountPaid)));
            }
            bool conversionIssue;
            return VALNEVIK.Huxley.UI.Model.Facades.Base.ModelUtils.ConvertIResultToUIResult(results, this, out conversionIssue);
        }

        private IPurchaseBase Record(PurchaseQuoteContainer container)
        {
            var quote = container.PurchaseQuote;
            if (container.IsInEditTemplateMode)
            {
                var templates = CreateService<IPurchaseQuoteTemplateService>();
                var template = Template(templates, container.ActionId);
                templates.CopyEventToTemplate(quote, template);
                templates.UpdateItem(template);
                return quote;
            }
            return quote.IsNew ? Quotes.InsertItem(quote) : Quotes.UpdateItem(quote);
        }

        /// <summary>
        /// Records the bill (or its template); a converted quote is deleted when the preferences
        /// say so, a converted order is taken off the file with its deposits carried onto the
        /// bill, and what is paid now is a payment of the bill.
        /// </summary>
        private IPurchaseBase Record(PurchaseBillContainer container)
        {
            var bill = container.PurchaseEvent;
            if (container.IsInEditTemplateMode)
            {
                var templates = CreateService<IPurchaseEventTemplateService>();
                var template = Template(templates, container.ActionId);
                templates.CopyEventToTemplate(bill, template);
                templates.UpdateItem(template);
                return bill;
            }
            var parameters = container.ResetParameters;
            // The order the bill is made from: named by how the bill was started, or carried on the bill's screen.
            var convertedOrderId = parameters?.PurchaseBillLoadAction == PurchaseBillLoadAction.LoadFromOrder ? parameters.ReferenceId : container.ConvertedFromOrder?.Id ?? _orderBeingConverted;
            var convertedOrder = bill.IsNew && convertedOrderId.HasValue ? Database.Table<PurchaseOrder>().FirstOrDefault(o => o.Id == convertedOrderId.Value) : null;
            if (convertedOrder != null)
            {
                bill.AllocatedAmount.Value += convertedOrder.AmountPaid;
            }
            bill = bill.IsNew ? Bills.InsertItem(bill) : Bills.UpdateItem(bill);
            _orderBeingConverted = null;
            if (convertedOrder != null)
            {
                Database.Table<PurchaseOrder>().Remove(convertedOrder);
                Database.Save();
            }
            if (parameters?.PurchaseBillLoadAction == PurchaseBillLoadAction.LoadFromQuote && CompanyPreferences.DeletePOQuote && Database.Table<PurchaseQuote>().Any(q => q.Id == parameters.ReferenceId))
            {
                Quotes.DeleteItem(parameters.ReferenceId);
            }
            if (container.PaidToday != 0)
            {
                PayNow(bill, container);
            }
            return bill;
        }

        /// <summary>Records what is paid on the bill as it is recorded: a payment to the supplier out of the bank or electronic payments account.</summary>
        private void PayNow(IPurchaseEvent bill, IPurchaseBillContainer container)
        {
            var payments = CreateService<IIntPayBillEventService>();
            var payment = payments.GetNewItem();
            payment.CardId = bill.CardId;
            payment.DateOccurred = bill.DateOccurred;
            payment.AccountId = container.IsBankAccount ? container.BankAccountId : container.ElectronicPaymentsAccountId;
            payment.Memo = "Payment; " + bill.EventId;
            payment.StatementText = container.SpendMoneyAutoStatementText;
            payment.Amount.Value = container.PaidToday;
            var line = payments.GetNewEventLine();
            line.PurchaseEventId = bill.Id;
            line.AccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.AccountsPayable)?.AccountId;
            line.Amount.Value = container.PaidToday;
            payment.Lines.Add(line);
            payments.InsertItem(payment);
        }

        /// <summary>A new purchase of another kind taking the quote's or order's supplier, terms and lines.</summary>
        private T Convert<T>(T purchase, IPurchaseBase from) where T : class, IPurchaseBase
        {
            var target = (Purchase)(object)purchase;
            var source = (Purchase)(object)Database.Copy(from);
            target.CardId = source.CardId;
            target.DateOccurred = source.DateOccurred;
            target.SupplierInvoiceNumber = source.SupplierInvoiceNumber;
            target.Memo = source.Memo;
            target.IsTaxInclusive = source.IsTaxInclusive;
            target.LayoutType = source.LayoutType;
            target.CreditTerms = source.CreditTerms;
            target.ForeignCurrencyId = source.ForeignCurrencyId;
            target.CategoryId = source.CategoryId;
            target.ShipToAddress = source.ShipToAddress;
            target.Comment = source.Comment;
            target.ShippingMethodId = source.ShippingMethodId;
            target.PromisedDate = source.PromisedDate;
            target.JournalMemo = source.JournalMemo;
            target.Lines = source.Lines;
            return purchase;
        }

        /// <summary>Adds the next numbers, the supplier and their currency, and whether stock is kept in more than one place.</summary>
        private T Fill<T>(T container) where T : IPurchaseContainer
        {
            var purchase = (container as IPurchaseQuoteContainer)?.PurchaseQuote ?? (IPurchaseBase)(container as IPurchaseBillContainer)?.PurchaseEvent;
            var numbers = container is IPurchaseQuoteContainer ? Database.Table<PurchaseQuote>().Cast<Purchase>() : Database.Table<PurchaseEvent>();
            container.NextEventId = PurchaseRules.NextNumber(numbers);
            container.NextMiscEventId = container.NextEventId;
            container.SelectedSupplier = purchase?.CardId == null ? null : Supplier(purchase.CardId.Value);
            container.SupplierAssingedCurrency = Currency(container.SelectedSupplier);
            container.IsMultiLocationExists = Database.Table<Location>().Count() > 1;
            _container = container;
            return container;
        }

        private ISupplier Supplier(int cardId)
        {
            var card = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            return card == null ? null : Database.Copy(card) as ISupplier;
        }

        private ICurrency Currency(ISupplier supplier)
        {
            var currencyId = (supplier as Card)?.ForeignCurrencyId;
            return currencyId == null ? null : Database.FindById<ICurrency>(currencyId.Value);
        }

        private IEnumerable<LinkedDocument> LinksOf(string businessEventUid)
        {
            return Database.Table<LinkedDocument>().Where(l => businessEventUid != null && l.BusinessEventUid == businessEventUid);
        }

        private T Template<T>(IBusinessObjectService<T> templates, int actionId) where T : class
        {
            var action = CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            return action == null ? null : templates.GetItemById(action.TemplateId);
        }
    }
}
