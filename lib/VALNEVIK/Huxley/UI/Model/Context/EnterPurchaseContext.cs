/*
 * Loads and records purchases for the enter purchases screen. Each loader builds a container for a
 * quote, order, bill or receipt of items; Fill then adds the next number, the supplier and its
 * currency, and whether there are several locations, and keeps the container as the current one.
 * Recording starts in ProcessContainerObject: FormType picks the container kind, the screen fills
 * it, and Check adds the service's validation. Errors throw, warnings may be refused, then the
 * matching Record writes the purchase and what goes with it. Two remembered order ids let a
 * converted or received order be found at save time.
 */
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
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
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
        /// <summary>
        /// The container the last Fill kept. GetContainerObject answers it and
        /// UpdateContainerWithSelectedCardInfo changes it, but ProcessContainerObject builds and
        /// records its own.
        /// </summary>
        private IPurchaseContainer _container;

        public EnterPurchaseContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// Picks the container ProcessContainerObject builds: a quote, an order or a receipt of
        /// items, and a bill for any other value.
        /// </summary>
        public EnterPurchasesFormType FormType { get; set; }

        /// <summary>The order the bill started on this screen is made from, until that bill is recorded.</summary>
        private int? _orderBeingConverted;

        /// <summary>The order whose items the receipt started on this screen takes in.</summary>
        private int? _orderBeingReceived;

        public bool SaveWithReset { get; set; }

        /// <summary>
        /// The four Saved values are set only after a successful save, from the purchase it
        /// answers. After a failed save they keep the values of the last success.
        /// </summary>
        public int SavedId { get; private set; }

        public int SavedCardId { get; private set; }

        public Guid SavedPurchaseUid { get; private set; }

        public string SavedEventId { get; private set; }

        /// <summary>
        /// Each read of these properties asks CreateService again for the service.
        /// </summary>
        private IIntPurchaseEventService Bills => CreateService<IIntPurchaseEventService>();

        private IIntPurchaseQuoteService Quotes => CreateService<IIntPurchaseQuoteService>();

        private IIntPurchaseOrderService Orders => CreateService<IIntPurchaseOrderService>();

        public IPurchaseContainer GetContainerObject()
        {
            // This is null until a loader's Fill has run, and again after ResetContainer.
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public IPurchaseBillContainer GetPurchaseBillContainerById(int purchaseEventId)
        {
            // The stored bill as it is: not reversed and not a template, with no action.
            return GetPurchaseBillContainerById(purchaseEventId, false, false, 0);
        }

        /// <summary>The stored bill of that id (or the recurring bill template of the action), or null; a reversal of it is a new bill, never reconciled.</summary>
        public bool IsATest { get; set; }

        public IUICompanyPreferences HuxleyCompanyPreferences => CompanyPreferences;

        /// <summary>
        /// Maps each lookup row to its id, taking the Id of ILookupKey first and then that of
        /// IBusinessObject. Rows with neither are left out, and for a repeated id the first row
        /// stays.
        /// </summary>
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
            // A template load ignores purchaseEventId and reads the template the action names. The
            // bill built from that template is edited as the template, and a missing action or
            // template gives null.
            if (isTemplate)
            {
                var templates = CreateService<IPurchaseEventTemplateService>();
                var template = Template(templates, actionId);
                return template == null ? null : Fill(new PurchaseBillContainer { TemplateSource = template, PurchaseEvent = templates.CreateEventFromTemplate(template), IsInEditTemplateMode = true, ActionId = actionId });
            }
            // The table row is read for the existence check and for the reconciled posted lines.
            // The bill itself comes from the service.
            var stored = Database.Table<PurchaseEvent>().FirstOrDefault(b => b.Id == purchaseEventId);
            if (stored == null)
            {
                return null;
            }
            var bill = Bills.GetItemById(purchaseEventId);
            // In reversal mode the container shows the service's reversal, and the stored bill
            // becomes ReversedPurchaseEvent. Reconciled counts only outside reversal, when any
            // posted line of the stored row is reconciled. A reversal is always financially
            // editable; otherwise the service decides.
            return Fill(new PurchaseBillContainer
            {
                PurchaseEvent = inReversalMode ? Bills.GetReversal(bill) : bill,
                ReversedPurchaseEvent = inReversalMode ? bill : null,
                IsReconciled = !inReversalMode && stored.PostedLines.Any(l => l.IsReconciled),
                IsFinanciallyEditable = inReversalMode || Bills.IsFinanciallyEditable(bill)
            });
        }

        /// <summary>A new bill: blank (for the supplier given), from a schedule, or converting the quote or order the parameters name.</summary>
        public IPurchaseBillContainer GetCompositeObjectNewPurchaseBillContainer(IPurchaseEventResetParameters parameters)
        {
            // The reset parameters are kept on the container, so Record can later see how the bill
            // was started.
            var container = new PurchaseBillContainer { ResetParameters = parameters };
            switch (parameters.PurchaseBillLoadAction)
            {
                case PurchaseBillLoadAction.LoadFromSchedule:
                    var templates = CreateService<IPurchaseEventTemplateService>();
                    var template = Template(templates, parameters.ReferenceId);
                    container.PurchaseEvent = template == null ? null : templates.CreateEventFromTemplate(template);
                    // Only a template whose SaveChanges is true updates the template on save. With
                    // no template, the purchase is null and this is false.
                    container.UpdateTemplateOnSave = template?.SaveChanges == true;
                    break;
                case PurchaseBillLoadAction.LoadFromQuote:
                    // A reference object of the right type is used as it is; otherwise the quote
                    // is read by ReferenceId. A null quote leaves the bill null.
                    container.ConvertedFromQuote = parameters.ReferenceObject as IPurchaseQuote ?? Quotes.GetItemById(parameters.ReferenceId);
                    container.PurchaseEvent = container.ConvertedFromQuote == null ? null : Convert(Bills.GetNewItem(), container.ConvertedFromQuote);
                    break;
                case PurchaseBillLoadAction.LoadFromOrder:
                    container.ConvertedFromOrder = parameters.ReferenceObject as IPurchaseOrder ?? Orders.GetItemById(parameters.ReferenceId);
                    // The order id is remembered, so Record can still find the order when the
                    // screen's container no longer carries ConvertedFromOrder.
                    _orderBeingConverted = container.ConvertedFromOrder?.Id;
                    container.PurchaseEvent = container.ConvertedFromOrder == null ? null : Convert(Bills.GetNewItem(), container.ConvertedFromOrder);
                    // The order's receipt of items, if there is one, is found by order id.
                    container.ReceiveItemEvent = container.ConvertedFromOrder == null ? null : Database.FindAll<IReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == container.ConvertedFromOrder.Id);
                    // The new bill is pointed at that receipt's clearing account and id. With no
                    // receipt both become null, and a null bill is left alone.
                    Clears(container.PurchaseEvent, container.ReceiveItemEvent);
                    break;
                default:
                    // A blank bill takes the session layout and the card id of the parameters,
                    // which may be null.
                    container.PurchaseEvent = Bills.GetNewItem();
                    container.PurchaseEvent.LayoutType = parameters.SessionLayout;
                    container.PurchaseEvent.CardId = parameters.CardId;
                    break;
            }
            if (parameters.CardId.HasValue)
            {
                ICardLookup card;
                // With a card id, the card's lookup becomes CreateFromCard; a failed lookup gives
                // null.
                container.CreateFromCard = TryGetLookupObject(parameters.CardId.Value, out card) ? card : null;
            }
            return Fill(container);
        }

        public IPurchaseOrderContainer GetPurchaseOrderContainerById(int purchaseOrderId, bool isTemplate, int actionId)
        {
            if (isTemplate)
            {
                var templates = CreateService<IPurchaseOrderTemplateService>();
                var template = Template(templates, actionId);
                return template == null ? null : Fill(new PurchaseOrderContainer { TemplateSource = template, PurchaseOrder = templates.CreateEventFromTemplate(template), IsInEditTemplateMode = true, ActionId = actionId });
            }
            var order = Orders.GetItemById(purchaseOrderId);
            // A stored order is shown with its receipt of items, if there is one. An order the
            // service does not find gives null.
            return order == null ? null : Fill(new PurchaseOrderContainer { PurchaseOrder = order, ReceiveItemEvent = Database.FindAll<IReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == order.Id) });
        }

        /// <summary>A new order: blank for the supplier given, from a schedule, converting a quote, or of the items to buy (chosen, or that a sale needs).</summary>
        public IPurchaseOrderContainer GetCompositeObjectNewPurchaseOrderContainer(IPurchaseOrderResetParameters parameters)
        {
            var container = new PurchaseOrderContainer { ResetParameters = parameters };
            switch (parameters.PurchaseOrderLoadAction)
            {
                case PurchaseOrderLoadAction.PurchaseOrderScheduler:
                    var templates = CreateService<IPurchaseOrderTemplateService>();
                    var template = Template(templates, parameters.ReferenceId);
                    container.PurchaseOrder = template == null ? null : templates.CreateEventFromTemplate(template);
                    break;
                case PurchaseOrderLoadAction.ChangeQuoteToOrder:
                    // The quote converts into a new order that takes its supplier, terms and
                    // lines. A missing quote leaves the order null.
                    var quote = parameters.ReferenceObject as IPurchaseQuote ?? Quotes.GetItemById(parameters.ReferenceId);
                    container.PurchaseOrder = quote == null ? null : Convert(Orders.GetNewItem(), quote);
                    break;
                case PurchaseOrderLoadAction.CreateOrderFromSalesOrder:
                case PurchaseOrderLoadAction.CreateOrderFromSalesQuote:
                    var sale = parameters.ReferenceObject as ISaleBase;
                    // The sale's customer is read from the card table. A missing card, or one that
                    // is no ICustomer, gives null.
                    container.ConvertedSalesCustomerId = sale?.CardId == null ? null : Database.Copy(Database.Table<Card>().FirstOrDefault(c => c.Id == sale.CardId.Value)) as ICustomer;
                    // Only sale lines with an item become order lines, each keeping the sale
                    // line's quantity and location. With no sale the order is empty.
                    container.PurchaseOrder = NewOrder(parameters, sale == null ? new Tuple<int, decimal, int?>[0] : sale.SaleLines.Where(l => l.ItemId.HasValue).Select(l => Tuple.Create(l.ItemId.Value, l.Quantity, l.LocationId)));
                    break;
                case PurchaseOrderLoadAction.CreateOrderFromSales:
                    // A null ItemSummary gives an order with no lines.
                    container.PurchaseOrder = NewOrder(parameters, (parameters.ItemSummary ?? new List<IBuildOrBuySummary>()).Select(s => Tuple.Create(s.ItemId, s.Quantity, (int?)s.LocationId)));
                    break;
                case PurchaseOrderLoadAction.CreateOrderFromInventoryItem:
                    // The reference object can carry several item ids; otherwise only ReferenceId
                    // is used. Each item is ordered at its Shortfall in the default location.
                    var itemIds = parameters.ReferenceObject as IEnumerable<int> ?? new[] { parameters.ReferenceId };
                    container.PurchaseOrder = NewOrder(parameters, itemIds.Select(id => Tuple.Create(id, Shortfall(id), GetDefaultLocationId())));
                    // The supplier comes from the parameters, else from the first item's primary
                    // supplier. For example, with two items and no card given, the order goes to
                    // the first item's supplier.
                    container.PurchaseOrder.CardId = container.PurchaseOrder.CardId ?? Database.Table<Item>().FirstOrDefault(i => i.Id == itemIds.FirstOrDefault())?.PrimarySupplierId;
                    break;
                default:
                    container.PurchaseOrder = NewOrder(parameters, new Tuple<int, decimal, int?>[0]);
                    break;
            }
            // An account id of 0 stands for no linked account of that type.
            container.BankAccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.PurchaseBank)?.AccountId ?? 0;
            container.ElectronicPaymentAccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.Electronic)?.AccountId ?? 0;
            return Fill(container);
        }

        /// <summary>The units that bring the item back up to its alert level; one when it has none or is not short.</summary>
        private decimal Shortfall(int itemId)
        {
            var level = Database.Table<Item>().FirstOrDefault(i => i.Id == itemId)?.InventoriedItem?.MinimumLevelForReinventoryAlert;
            // Stock on hand is the sum of the item's movement quantities. For example, an alert
            // level of 10 with 4 on hand gives 6. With 12 on hand it gives -2, so 1 is ordered.
            var shortfall = (decimal)((level ?? 0) - Database.Table<ItemMovement>().Where(m => m.ItemId == itemId).Sum(m => m.Quantity));
            return level.HasValue && shortfall > 0 ? shortfall : 1;
        }

        /// <summary>A new order for the parameters' supplier, with a line for each item, units and location given.</summary>
        private IPurchaseOrder NewOrder(IPurchaseOrderResetParameters parameters, IEnumerable<Tuple<int, decimal, int?>> items)
        {
            // The order comes new from the service, with the supplier and layout of the
            // parameters.
            var order = Orders.GetNewItem();
            order.CardId = parameters.CardId;
            order.LayoutType = parameters.SessionLayout;
            foreach (var item in items)
            {
                var line = (PurchaseLine)Orders.GetNewItemLine();
                line.ItemId = item.Item1;
                var stored = Database.Table<Item>().FirstOrDefault(i => i.Id == item.Item1);
                line.Description = stored?.ItemName;
                // Inventory items post to their inventory account and others to their expense
                // account. An item not in the file has neither.
                line.AccountId = stored == null ? null : stored.IsInventory ? stored.InventoriedAcctId : stored.ExpenseAccountId;
                // The price the item was last bought or received at.
                var bought = Database.Table<ItemMovement>().Where(m => m.ItemId == item.Item1 && m.Quantity > 0 && m.Reference != null && (m.Reference.StartsWith("PURCHASE ") || m.Reference.StartsWith("RECEIVE "))).OrderBy(m => m.Date).ThenBy(m => m.Id).LastOrDefault();
                // The unit price is rounded to cents from that movement's amount over its
                // quantity. For example, 25.00 for 3 units gives 8.33, and with no such movement
                // the price is 0.
                line.UnitPrice = bought == null ? 0 : Math.Round(bought.Amount / (decimal)bought.Quantity, 2);
                line.Quantity = item.Item2;
                line.LocationId = item.Item3;
                order.PurchaseLines.Add(line);
                // Any item line makes this an item layout order. With no items, the session layout
                // stays.
                order.LayoutType = LayoutType.Item;
            }
            return order;
        }

        public IReceiveItemsContainer GetReceiveItemsContainerById(object purchaseOrderId)
        {
            // The id arrives as an object and is converted with System.Convert, since this class
            // has its own Convert.
            var order = Orders.GetItemById(System.Convert.ToInt32(purchaseOrderId));
            return order == null ? null : Fill(Accounts(new ReceiveItemsContainer { PurchaseOrder = order, ReceiveItemEvent = Database.FindAll<IReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == order.Id) }));
        }

        public IReceiveItemsContainer GetCompositeObjectNewReceiveItemsContainer(IReceiveItemsResetParameters parameters)
        {
            var container = new ReceiveItemsContainer { ResetParameters = parameters };
            var order = parameters.ReferenceObject as IPurchaseOrder ?? Orders.GetItemById(parameters.ReferenceId);
            // The new order takes the referenced order's supplier, terms and lines through
            // Convert. With no order found, it is a blank order.
            container.PurchaseOrder = order == null ? Orders.GetNewItem() : Convert(Orders.GetNewItem(), order);
            // Remembered for OrderIdOf, which uses it when the receipt's order is new and the
            // reset parameters give no id.
            _orderBeingReceived = order?.Id;
            if (order != null)
            {
                var lines = ((PurchaseOrder)container.PurchaseOrder).Lines;
                container.NewFreightLine = lines.FirstOrDefault(l => l.LineType == EnterPurchasesLineTypes.Freight);
                // Each item line offers only what is still to come. For example, 10 ordered with 4
                // received becomes a line of 6 with none received.
                foreach (var line in lines.Where(l => l.ItemId.HasValue))
                {
                    line.Quantity -= line.Received;
                    line.Received = 0;
                    container.NewReceiveItemLines.Add(line);
                }
                // The order's own lines are emptied; the screen works from the receive lines and
                // the freight line instead.
                lines.Clear();
                // This is true when any line's item is missing from the file or is not
                // inventoried.
                container.HasNonInventoriedItem = container.NewReceiveItemLines.Any(l => Database.Table<Item>().FirstOrDefault(i => i.Id == l.ItemId)?.IsInventoried != true);
                container.ReceiveItemEvent = Database.FindAll<IReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == order.Id);
            }
            else
            {
                // Items received without an order are entered on the item layout, the one with a freight line.
                container.PurchaseOrder.LayoutType = LayoutType.Item;
            }
            return Fill(Accounts(container));
        }

        /// <summary>The accounts a deposit paid as items are received comes out of: the linked pay-bill bank account and the electronic payments account.</summary>
        private ReceiveItemsContainer Accounts(ReceiveItemsContainer container)
        {
            IAccountLookup account;
            var bank = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.PurchaseBank)?.AccountId;
            // Electronic payments fall back to the bank account when no electronic payments
            // account is linked.
            var electronic = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.Electronic)?.AccountId ?? bank;
            container.BankAccount = bank.HasValue && TryGetLookupObject(bank.Value, out account) ? account : null;
            container.ElectronicPaymentAccount = electronic.HasValue && TryGetLookupObject(electronic.Value, out account) ? account : null;
            // The supplier's foreign currency, if the order has a supplier and that card has one.
            var currency = (container.PurchaseOrder?.CardId == null ? null : Database.Table<Card>().FirstOrDefault(c => c.Id == container.PurchaseOrder.CardId))?.ForeignCurrencyId;
            ICurrencyLookup lookup;
            container.SupplierAssignedCurrencyLookup = currency.HasValue && TryGetLookupObject(currency.Value, out lookup) ? lookup : null;
            return container;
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
            // With nothing loaded there is nothing to update.
            if (_container == null)
            {
                return;
            }
            _container.SelectedSupplier = Supplier(cardId);
            // The currency follows the newly selected supplier, and is null for no supplier.
            _container.SupplierAssingedCurrency = Currency(_container.SelectedSupplier);
        }

        public int? GetDefaultLocationId()
        {
            var locations = Database.Table<Location>();
            // The primary location, else the first one. It is null when there are no locations.
            return (locations.FirstOrDefault(l => l.IsPrimary) ?? locations.FirstOrDefault())?.Id;
        }

        public IConveyLinkedDocumentsContainer GetLinkedDocuments(IPurchaseBillContainer container)
        {
            // Links are found by the bill's UID as text. A null container, bill or UID finds none,
            // giving a null LinkedDocument and an empty array.
            var links = LinksOf(container?.PurchaseEvent?.UID?.ToString()).ToList();
            return new ConveyLinkedDocumentsContainer { LinkedDocument = links.FirstOrDefault(), LinkedDocuments = links.Select(l => l.Document).ToArray() };
        }

        public void LinkDocument(ILinkedDocument toLink)
        {
            // The new link copies the document fields. Its relationships become a new list, empty
            // when the document has none, and the change is saved at once.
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
            // Links match on both the document id and the business event uid, and every match is
            // removed before one save.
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
            // The first linked document with that id, or null.
            return Database.Table<LinkedDocument>().Select(l => l.Document).FirstOrDefault(d => d != null && d.DocumentId == documentId);
        }

        /// <summary>
        /// Has the screen put its purchase in a container, stops at errors, lets listeners refuse
        /// warnings, then records the purchase with what goes with it.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            IPurchaseContainer container = FormType == EnterPurchasesFormType.Quote ? (IPurchaseContainer)new PurchaseQuoteContainer() : FormType == EnterPurchasesFormType.Order ? (IPurchaseContainer)new PurchaseOrderContainer() : FormType == EnterPurchasesFormType.ReceiveItem ? (IPurchaseContainer)new ReceiveItemsContainer() : new PurchaseBillContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // The service's checks are added after the screen's own results, so both reach the
            // error step and the warning step.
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
            var order = container as PurchaseOrderContainer;
            var receipt = container as ReceiveItemsContainer;
            // Record is chosen by container kind. A container whose purchase is null saves nothing
            // and is reported as a failure.
            IPurchaseBase saved = receipt != null ? (receipt.PurchaseOrder == null ? null : Record(receipt)) : order != null ? (order.PurchaseOrder == null ? null : Record(order)) : quote != null ? (quote.PurchaseQuote == null ? null : Record(quote)) : bill.PurchaseEvent == null ? null : Record(bill);
            if (saved == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            SavedId = saved.Id;
            // A null UID or card id is kept as Guid.Empty or 0.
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
            var order = container as PurchaseOrderContainer;
            if (container is ReceiveItemsContainer)
            {
                bool conversion;
                return VALNEVIK.Huxley.UI.Model.Facades.Base.ModelUtils.ConvertIResultToUIResult(Check((ReceiveItemsContainer)container), this, out conversion);
            }
            var template = order != null ? order.IsInEditTemplateMode : quote != null ? quote.IsInEditTemplateMode : bill.IsInEditTemplateMode;
            // Whatever its kind, the purchase is seen as the shared Purchase type for the checks
            // below.
            var purchase = (Purchase)(object)order?.PurchaseOrder ?? (Purchase)(object)quote?.PurchaseQuote ?? (Purchase)(object)bill?.PurchaseEvent;
            // With no purchase, or while a template is edited, the service checks are skipped.
            if (purchase == null || template)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }
            var prepared = Database.Copy(purchase);
            // Prepare is given the stored purchases of the same kind (quotes, orders or bills)
            // before the service validates.
            PurchaseRules.Prepare(Database, prepared, order != null ? Database.Table<PurchaseOrder>().Cast<Purchase>() : quote != null ? Database.Table<PurchaseQuote>().Cast<Purchase>() : Database.Table<PurchaseEvent>().Cast<Purchase>());
            var validator = (IValidator)(order != null ? (object)Orders : quote != null ? (object)Quotes : Bills);
            var results = validator.Validate(prepared, Enumerable.Empty<string>()).ToList();
            // A deposit plus what is already paid may not pass the total. For example, a total of
            // 500 with 200 paid and a deposit of 400 gives 600. That is an error saying 300 is
            // still owed.
            if (order != null && order.PaidToday != 0 && order.PaidToday + prepared.AmountPaid > prepared.TotalAmount)
            {
                results.Add(new ValidationResult(Severity.Error, "PaidToday", string.Format("The deposit of {0:N2} is more than the {1:N2} still owed on the order.", order.PaidToday, prepared.TotalAmount - prepared.AmountPaid)));
            }
            // The bill gets the same check for what is paid on it now.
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
            // When a template is edited, the quote is copied into the template, which is updated.
            // The quote itself is answered without being recorded.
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

        /// <summary>The id of the order the receipt is of: the one it was started from, or the stored order the screen shows; 0 for a receipt of no order.</summary>
        private int OrderIdOf(ReceiveItemsContainer container)
        {
            // A stored order gives its own id. A new one uses the reset parameters' reference when
            // it is positive, then the order remembered at load, else 0. For example, a new order
            // with ReferenceId 0 and 12 remembered gives 12.
            return !container.PurchaseOrder.IsNew ? container.PurchaseOrder.Id : container.ResetParameters?.ReferenceId > 0 ? container.ResetParameters.ReferenceId : _orderBeingReceived ?? 0;
        }

        private PurchaseOrder OrderOf(ReceiveItemsContainer container)
        {
            var id = OrderIdOf(container);
            // This is null when the id is 0 or the order is not in the file.
            return Database.Table<PurchaseOrder>().FirstOrDefault(o => o.Id == id);
        }

        /// <summary>
        /// A receipt of no order is of an order of its own, for the units received on each item line:
        /// the new order the screen holds is recorded (nothing received on it yet) and answered as stored.
        /// </summary>
        private PurchaseOrder OwnOrder(ReceiveItemsContainer container)
        {
            var order = Own((PurchaseOrder)container.PurchaseOrder);
            Orders.InsertItem(order);
            // The order is read back from the table by its id after the insert, so the steps that
            // follow change that row.
            return Database.Table<PurchaseOrder>().First(o => o.Id == order.Id);
        }

        /// <summary>The order of a receipt of no order: each item line ordered the units received on it, none received yet.</summary>
        private static PurchaseOrder Own(PurchaseOrder order)
        {
            foreach (var line in order.Lines.Where(l => l.ItemId.HasValue))
            {
                // For example, a line with 5 received becomes 5 ordered with 0 received.
                line.Quantity = line.Received;
                line.Received = 0;
            }
            return order;
        }

        /// <summary>Units received now against what is still to come on each line of the order, by the line's id.</summary>
        private IEnumerable<Tuple<PurchaseLine, decimal>> Received(ReceiveItemsContainer container, PurchaseOrder order)
        {
            // Only receive lines whose order line id matches a line of the order count; the others
            // are ignored.
            foreach (var line in container.PurchaseOrderReceiveItems)
            {
                var stored = order.Lines.FirstOrDefault(l => l.Id == line.PurchaseOrderLine.Id);
                if (stored != null)
                {
                    // For a new order every unit is new. For a stored order the screen shows the
                    // running total, so the stored received count is taken off. For example, 4
                    // stored and 7 on screen means 3 more.
                    yield return Tuple.Create(stored, container.PurchaseOrder.IsNew ? line.ReceiveUnitCount : line.ReceiveUnitCount - stored.Received);
                }
            }
        }

        /// <summary>A receipt of an order needs the order in the file, and takes no more of a line than is still to come on it.</summary>
        private IEnumerable<IValidationResult> Check(ReceiveItemsContainer container)
        {
            var order = OrderOf(container);
            if (order == null)
            {
                // A nonzero id with no order in the file is an error. Only an id of 0 goes on to
                // the order of its own.
                if (OrderIdOf(container) != 0)
                {
                    yield return new ValidationResult(Severity.Error, "PurchaseOrder", "The order the items are received on is not in the file.");
                    yield break;
                }
                // The order of its own is checked as it will be recorded, so a refused receipt leaves the screen as it was.
                var own = Own(Database.Copy((PurchaseOrder)container.PurchaseOrder));
                // The order of its own is prepared against the stored orders, and only the errors
                // of its validation stop the receipt.
                PurchaseRules.Prepare(Database, own, Database.Table<PurchaseOrder>());
                foreach (var result in ((IValidator)Orders).Validate(own, Enumerable.Empty<string>()).Where(r => r.Severity == Severity.Error))
                {
                    yield return result;
                }
                yield break;
            }
            // An error arises when the new total passes the ordered quantity or drops below zero.
            // For example, 10 ordered, 8 received and 3 more gives 11.
            foreach (var received in Received(container, order).Where(r => r.Item1.Received + r.Item2 > r.Item1.Quantity || r.Item1.Received + r.Item2 < 0))
            {
                yield return new ValidationResult(Severity.Error, "ReceiveUnitCount", string.Format("{0:0.##} of {1} are ordered and {2:0.##} received already.", received.Item1.Quantity, received.Item1.Description, received.Item1.Received));
            }
        }

        /// <summary>
        /// Records items received on the order (a receipt of no order, on its own): each line's units received grow, the stock is
        /// taken in at the line's price, the receipt keeps what was received (its value and, the
        /// first time, the order's freight posted against the linked clearing account for items
        /// received), and a deposit paid now beyond what the order has paid is a payment of the order.
        /// </summary>
        private IPurchaseBase Record(ReceiveItemsContainer container)
        {
            // With no order found, the receipt is of no order, so its own order is recorded first.
            var order = OrderOf(container) ?? OwnOrder(container);
            var receipts = CreateService<IReceiveItemEventService>();
            // One receipt is kept per order and reused for later receipts of it.
            var receipt = (ReceiveItemEvent)(receipts.GetItemByOrderId(order.Id) ?? receipts.GetNewItem());
            if (receipt.IsNew)
            {
                receipt.PurchaseOrderId = order.Id;
                // A new receipt is numbered from the existing receipt event ids through the same
                // rule as orders, and takes its clearing account from the uncleared deposits link.
                receipt.EventId = PurchaseRules.NextNumber(Database.Table<ReceiveItemEvent>().Select(r => new PurchaseOrder { PurchaseNumber = r.EventId }));
                receipt.Memo = container.PurchaseOrder.Memo;
                receipt.AccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.UnclearedInterdepDepositAccount)?.AccountId;
            }
            // The receipt takes the date of the latest receipt each time.
            receipt.DateOccurred = container.PurchaseOrder.DateOccurred;
            var taken = new List<Tuple<PurchaseLine, decimal, decimal>>();
            // Lines with no change are skipped. ToList works out every line's units before any
            // received count changes below, since Received reads those counts.
            foreach (var received in Received(container, order).Where(r => r.Item2 != 0).ToList())
            {
                var line = received.Item1;
                // A tax-inclusive order values stock net of tax.
                var net = order.IsTaxInclusive ? line.Amount - line.TaxAmount : line.Amount;
                // The amount is the line's share at the new received count less its share at the
                // old one. Successive receipts of a line therefore add up to its share at the
                // total received.
                var amount = ReceiveItemEventService.Share(net, line.Received + received.Item2, line.Quantity) - ReceiveItemEventService.Share(net, line.Received, line.Quantity);
                line.Received += received.Item2;
                // Each order line has one receipt line, which builds up over receipts.
                var kept = receipt.Lines.FirstOrDefault(l => l.PurchaseOrderItemLineId == line.Id);
                if (kept == null)
                {
                    kept = new ReceiveItemEventLine { PurchaseOrderItemLineId = line.Id, Description = line.Description, ItemId = line.ItemId, LocationId = line.LocationId, AccountId = line.AccountId, JobId = line.JobId };
                    receipt.Lines.Add(kept);
                }
                kept.UnitCount += received.Item2;
                kept.Amount.Value += amount;
                // The unit amount is rounded to 4 places. For example, 100 over 3 units gives
                // 33.3333, and zero units give 0.
                kept.UnitAmount.Value = kept.UnitCount == 0 ? 0 : Math.Round(kept.Amount.Value / kept.UnitCount, 4);
                taken.Add(Tuple.Create(line, received.Item2, amount));
            }
            // The freight is taken in once; marked received, the bill made from the order clears it too.
            var freight = order.Lines.FirstOrDefault(l => l.LineType == EnterPurchasesLineTypes.Freight && l.Received == 0 && l.Amount != 0 && l.AccountId != null);
            // Freight is taken in only with a clearing account and at least one line received now.
            if (freight != null && receipt.AccountId != null && taken.Any())
            {
                receipt.Freight = order.IsTaxInclusive ? freight.Amount - freight.TaxAmount : freight.Amount;
                receipt.FreightAccountId = freight.AccountId;
                // Marking the freight as one received keeps later receipts from taking it in
                // again.
                freight.Quantity = freight.Received = 1;
            }
            // The receipt answered by insert or update is the one whose id the movements
            // reference.
            receipt = (ReceiveItemEvent)(receipt.IsNew ? receipts.InsertItem(receipt) : receipts.UpdateItem(receipt));
            var movements = Database.Table<ItemMovement>();
            foreach (var received in taken)
            {
                // Each movement id is the largest existing id plus one, or 1 for an empty table.
                // Each movement adds units received now at the value worked out above.
                movements.Add(new ItemMovement
                {
                    Id = movements.Count == 0 ? 1 : movements.Max(m => m.Id) + 1,
                    ItemId = received.Item1.ItemId.Value,
                    LocationId = received.Item1.LocationId,
                    Date = receipt.DateOccurred,
                    Reference = ReceiveItemEventService.Reference(receipt.Id),
                    Memo = received.Item1.Description ?? order.Memo,
                    Quantity = (double)received.Item2,
                    Amount = received.Item3
                });
            }
            // One save for the receipt's stock movements.
            Database.Save();
            // Only what PaidToday gives beyond what the order has paid is a new deposit. For
            // example, 100 paid and 150 today gives 50, and 0 or less pays nothing.
            var deposit = container.PaidToday - order.AmountPaid;
            if (deposit > 0)
            {
                var payment = CreateService<IPurchaseContainerService>().CreatePayBillEvent(container.IsBankAccount, container.BankAccountId, container.ElectronicPaymentAccountId, order, deposit, 0, "Deposit; " + order.EventId, false);
                payment.StatementText = container.SpendMoney_AutoStatementText;
                CreateService<IIntPayBillEventService>().InsertItem(payment);
            }
            // The order is read again after the receipt and any deposit, so the answer shows its
            // stored state.
            return Orders.GetItemById(order.Id);
        }

        /// <summary>
        /// Records the order (or its template); a converted quote is deleted when the preferences
        /// say so, and a deposit paid now is a payment of the order.
        /// </summary>
        private IPurchaseBase Record(PurchaseOrderContainer container)
        {
            var order = container.PurchaseOrder;
            if (container.IsInEditTemplateMode)
            {
                var templates = CreateService<IPurchaseOrderTemplateService>();
                var template = Template(templates, container.ActionId);
                templates.CopyEventToTemplate(order, template);
                templates.UpdateItem(template);
                return order;
            }
            order = order.IsNew ? Orders.InsertItem(order) : Orders.UpdateItem(order);
            var parameters = container.ResetParameters;
            // The quote is deleted only for a quote converted to an order, when the preference
            // says so and the quote is still in the file.
            if (parameters?.PurchaseOrderLoadAction == PurchaseOrderLoadAction.ChangeQuoteToOrder && CompanyPreferences.DeletePOQuote && Database.Table<PurchaseQuote>().Any(q => q.Id == parameters.ReferenceId))
            {
                Quotes.DeleteItem(parameters.ReferenceId);
            }
            // Any nonzero amount paid today, negative included, becomes a payment of the order.
            if (container.PaidToday != 0)
            {
                var payments = CreateService<IIntPayBillEventService>();
                var payment = payments.GetNewItem();
                payment.CardId = order.CardId;
                payment.DateOccurred = order.DateOccurred;
                // The payment comes out of the bank or the electronic payments account, as the
                // screen chose.
                payment.AccountId = container.IsBankAccount ? container.BankAccountId : container.ElectronicPaymentAccountId;
                payment.Memo = "Deposit; " + order.EventId;
                payment.StatementText = container.SpendMoney_AutoStatementText;
                payment.Amount.Value = container.PaidToday;
                var line = payments.GetNewOrderLine();
                line.PurchaseOrderId = order.Id;
                // The deposit is posted to the deposits paid linked account.
                line.AccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DepositsPaid)?.AccountId;
                line.Amount.Value = container.PaidToday;
                payment.Lines.Add(line);
                payments.InsertItem(payment);
            }
            return Orders.GetItemById(order.Id);
        }

        /// <summary>
        /// Records the bill (or its template); a converted quote is deleted when the preferences
        /// say so, a converted order is taken off the file, and what is paid now is a payment of
        /// the bill (for a converted order, its deposits moved off the deposits paid account).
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
            // Only a new bill converts an order, and only when that order is still in the file.
            var convertedOrder = bill.IsNew && convertedOrderId.HasValue ? Database.Table<PurchaseOrder>().FirstOrDefault(o => o.Id == convertedOrderId.Value) : null;
            if (convertedOrder != null)
            {
                // The bill is pointed at the order's receipt before the insert, so it is recorded
                // with that receipt's clearing account.
                Clears(bill, Database.Table<ReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == convertedOrder.Id));
            }
            bill = bill.IsNew ? Bills.InsertItem(bill) : Bills.UpdateItem(bill);
            // Cleared once the bill is recorded, so a later bill on this screen does not take the
            // same order.
            _orderBeingConverted = null;
            if (convertedOrder != null)
            {
                // The converted order is removed only after the bill is recorded.
                Database.Table<PurchaseOrder>().Remove(convertedOrder);
                Database.Save();
            }
            if (parameters?.PurchaseBillLoadAction == PurchaseBillLoadAction.LoadFromQuote && CompanyPreferences.DeletePOQuote && Database.Table<PurchaseQuote>().Any(q => q.Id == parameters.ReferenceId))
            {
                Quotes.DeleteItem(parameters.ReferenceId);
            }
            if (container.PaidToday != 0)
            {
                // A bill made from an order is paid from its deposits rather than from a bank
                // account.
                PayNow(bill, container, convertedOrder != null);
            }
            return bill;
        }

        /// <summary>The bill made from an order clears what the order's receipt took in, in its recap as when recorded.</summary>
        private static void Clears(IPurchaseEvent bill, IReceiveItemEvent receipt)
        {
            if (bill != null)
            {
                ((PurchaseEvent)bill).ClearingAccountId = receipt?.AccountId;
                ((PurchaseEvent)bill).ReceiveItemEventId = receipt?.Id;
            }
        }

        /// <summary>
        /// Records what is paid on the bill as it is recorded: a payment to the supplier out of the
        /// bank or electronic payments account, or for a bill made from an order a transfer of its
        /// deposits out of the deposits paid account, under a miscellaneous number.
        /// </summary>
        private void PayNow(IPurchaseEvent bill, IPurchaseBillContainer container, bool fromDeposits)
        {
            var payments = CreateService<IIntPayBillEventService>();
            var payment = payments.GetNewItem();
            payment.CardId = bill.CardId;
            payment.DateOccurred = bill.DateOccurred;
            // First throws when no deposits paid transfer account is linked.
            payment.AccountId = fromDeposits ? DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.DepositsPaidTransferAccount).AccountId : container.IsBankAccount ? container.BankAccountId : container.ElectronicPaymentsAccountId;
            // Only a transfer from deposits takes a miscellaneous number; a payment's number is
            // left null.
            payment.EventId = fromDeposits ? Bills.GetNextMiscEventId() : null;
            payment.Memo = fromDeposits ? "Transfer from deposits" : "Payment; " + bill.EventId;
            payment.StatementText = container.SpendMoneyAutoStatementText;
            payment.Amount.Value = container.PaidToday;
            var line = payments.GetNewEventLine();
            line.PurchaseEventId = bill.Id;
            // The payment line is posted to the payables linked account against the bill.
            line.AccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.AccountsPayable)?.AccountId;
            line.Amount.Value = container.PaidToday;
            payment.Lines.Add(line);
            payments.InsertItem(payment);
        }

        /// <summary>A new purchase of another kind taking the quote's or order's supplier, terms (due on the day they give, as shown) and lines; one made from a quote is dated today by its screen, so due from today.</summary>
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
            // The due date comes from the source's terms, counted from today for a quote and from
            // the source's date otherwise.
            target.DueDate = new UICreditTerms(source.CreditTerms).DueDate(from is IPurchaseQuote ? DateTime.Today : source.DateOccurred);
            target.ForeignCurrencyId = source.ForeignCurrencyId;
            target.CategoryId = source.CategoryId;
            target.ShipToAddress = source.ShipToAddress;
            target.Comment = source.Comment;
            target.ShippingMethodId = source.ShippingMethodId;
            target.PromisedDate = source.PromisedDate;
            target.JournalMemo = source.JournalMemo;
            // The new purchase takes the source's line list itself.
            target.Lines = source.Lines;
            return purchase;
        }

        /// <summary>Adds the next numbers, the supplier and their currency, and whether stock is kept in more than one place.</summary>
        private T Fill<T>(T container) where T : IPurchaseContainer
        {
            var purchase = (container as IPurchaseQuoteContainer)?.PurchaseQuote ?? (IPurchaseBase)(container as IPurchaseBillContainer)?.PurchaseEvent;
            // Whichever kind the container holds, the purchase is found here for its supplier.
            purchase = purchase ?? (container as IPurchaseOrderContainer)?.PurchaseOrder ?? (container as IReceiveItemsContainer)?.PurchaseOrder;
            // Numbers come from the stored purchases of the container's kind; receipts are mapped
            // to orders carrying their event ids.
            var numbers = container is IPurchaseQuoteContainer ? Database.Table<PurchaseQuote>().Cast<Purchase>() : container is IPurchaseOrderContainer ? Database.Table<PurchaseOrder>().Cast<Purchase>() : container is IReceiveItemsContainer ? Database.Table<ReceiveItemEvent>().Select(r => new PurchaseOrder { PurchaseNumber = r.EventId }).Cast<Purchase>() : Database.Table<PurchaseEvent>();
            container.NextEventId = PurchaseRules.NextNumber(numbers);
            // The miscellaneous number starts as the next purchase number.
            container.NextMiscEventId = container.NextEventId;
            container.SelectedSupplier = purchase?.CardId == null ? null : Supplier(purchase.CardId.Value);
            container.SupplierAssingedCurrency = Currency(container.SelectedSupplier);
            // True when there is more than one location.
            container.IsMultiLocationExists = Database.Table<Location>().Count() > 1;
            // Every loader goes through Fill, so the container it answers becomes the current one.
            _container = container;
            return container;
        }

        private ISupplier Supplier(int cardId)
        {
            var card = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            // This is null when the card is missing or is no ISupplier.
            return card == null ? null : Database.Copy(card) as ISupplier;
        }

        private ICurrency Currency(ISupplier supplier)
        {
            var currencyId = (supplier as Card)?.ForeignCurrencyId;
            // The currency is null with no supplier or no foreign currency.
            return currencyId == null ? null : Database.FindById<ICurrency>(currencyId.Value);
        }

        private IEnumerable<LinkedDocument> LinksOf(string businessEventUid)
        {
            // A null uid matches no link.
            return Database.Table<LinkedDocument>().Where(l => businessEventUid != null && l.BusinessEventUid == businessEventUid);
        }

        private T Template<T>(IBusinessObjectService<T> templates, int actionId) where T : class
        {
            var action = CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            // The action's template is read by its TemplateId. A missing action gives null.
            return action == null ? null : templates.GetItemById(action.TemplateId);
        }
    }
}
