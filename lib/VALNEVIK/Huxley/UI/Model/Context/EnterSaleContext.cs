/*
 * Loads quotes, orders and invoices into containers for the sales screen to edit, and records what
 * the screen sends back. Each loader builds a container from a stored sale, a schedule's template,
 * a conversion or a blank new sale. It then passes the container through Fill, which adds next
 * numbers, deposit accounts, line activities and a location flag, and keeps it as the current
 * container. ProcessContainerObject asks listeners to fill a new container of the form's kind,
 * validates it and hands it to a Record overload. The invoice and order overloads read the kept
 * container to learn what the new sale converts, so a loader must run before a save. Recording can
 * also create payments, a back order, billed slips and card payment details, and the
 * linked-document methods add, copy and remove attachments keyed by a sale's UID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the enter sales screen: loads quotes, orders and invoices (new, stored,
    /// converted from a quote or an order, from a recurring schedule or its template) with what
    /// the screen needs, and records the one the screen puts in the container: the sale itself
    /// (an invoice posts), a deposit or payment taken with it, a back order of the items not
    /// shipped, the activity slips it bills, the quote or order it converts, and the sale it reverses.
    /// </summary>
    public class EnterSaleContext : UIContext, IEnterSaleContext
    {
        /// <summary>
        /// The container last passed through Fill. It is null until a loader runs and again after
        /// ResetContainer. When a new sale is recorded, this container, not the one the screen
        /// filled, tells which quote or order the sale converts.
        /// </summary>
        private ISaleContainer _container;

        public EnterSaleContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Raised by ProcessContainerObject with a new, empty container for the screen to fill.
        /// Results the handler puts in the args come before the service checks added afterwards.
        /// </summary>
        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        /// <summary>
        /// Raised only when there are warnings and no errors. A handler sets Proceed to false to
        /// stop the save.
        /// </summary>
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// Chooses which container ProcessContainerObject builds and which table GetLinkedDocument
        /// searches. Any value other than sale order or sale quote is treated as an invoice.
        /// </summary>
        public EnterSalesFormType SaleFormType { get; set; }

        public bool SaveWithReset { get; set; }

        /// <summary>
        /// Set after a successful save, together with the three below. It is 0 when the saved sale
        /// has no card.
        /// </summary>
        public int SavedCardId { get; set; }

        public int SavedSaleId { get; private set; }

        /// <summary>
        /// Guid.Empty when the saved sale has no UID.
        /// </summary>
        public Guid SavedSaleUId { get; private set; }

        public string SavedEventId { get; private set; }

        /// <summary>
        /// CreateService is called on every access, so each use of this property and the two below
        /// asks for its service again.
        /// </summary>
        private IIntSaleEventService Invoices => CreateService<IIntSaleEventService>();

        private IIntSaleOrderService Orders => CreateService<IIntSaleOrderService>();

        private IIntSaleQuoteService Quotes => CreateService<IIntSaleQuoteService>();

        public ISaleContainer GetContainerObject()
        {
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>The stored invoice of that id, or null; a reversal of it is a new sale, never reconciled.</summary>
        public ISaleEventContainer GetSaleEventContainerById(int saleEventId, bool inReversalMode)
        {
            // The table row is read only to find whether any posted line is reconciled. The object
            // the screen edits comes from the service on the next line.
            var sale = Database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleEventId);
            if (sale == null)
            {
                return null;
            }
            var invoice = Invoices.GetItemById(saleEventId);
            // In reversal mode the screen edits the reversal the service builds, the stored
            // invoice is kept as ReversedSaleEvent, and financial editing is allowed whatever the
            // service's own rule would say.
            var container = new SaleEventContainer
            {
                IsSaleEventReconciled = !inReversalMode && sale.PostedLines.Any(l => l.IsReconciled),
                SaleEvent = inReversalMode ? Invoices.GetReversal(invoice) : invoice,
                ReversedSaleEvent = inReversalMode ? invoice : null,
                IsFinancialEditable = inReversalMode || Invoices.IsFinanciallyEditable(invoice)
            };
            // The orders that were created as back orders of this invoice, looked up whether or
            // not the invoice is being reversed.
            container.SaleOrdersByBackOrder = Orders.GetSaleOrdersByBackOrderSaleEventId(saleEventId);
            return Fill(container);
        }

        /// <summary>The recurring invoice template of that schedule action, to edit.</summary>
        public ISaleEventContainer GetSaleEventContainerFromTemplateByActionId(int actionId)
        {
            // Returns null when either the schedule action or the template it names is missing.
            var template = Template<ISaleEventTemplate>(CreateService<ISaleEventTemplateService>(), actionId);
            if (template == null)
            {
                return null;
            }
            // The sale shown is built from the template. Saving in edit-template mode writes the
            // sale's values back into the template and creates no invoice.
            return Fill(new SaleEventContainer { SaleEventTemplate = template, SaleEvent = CreateService<ISaleEventTemplateService>().CreateEventFromTemplate(template), IsInEditTemplateMode = true, IsFinancialEditable = true });
        }

        /// <summary>A new invoice: blank, from a schedule, or converting the order or quote the parameters name.</summary>
        public ISaleEventContainer GetCompositeObjectNewSaleEventContainer(ISaleEventResetParameters parameters)
        {
            // Uses the last payment method unless it is 0, and then the default. For example, last
            // 0 and default 3 give 3; last 5 and default 3 give 5.
            var container = new SaleEventContainer { ResetParameters = parameters, IsFinancialEditable = true, PaymentMethodId = parameters.LastPaymentMethodId != 0 ? parameters.LastPaymentMethodId : parameters.DefaultPaymentMethodId };
            switch (parameters.LoadingAction)
            {
                case SaleEventContainerLoadingAction.NewFromScheduler:
                    // A missing action or template leaves SaleEvent null, and the container is
                    // still filled and returned.
                    var template = Template<ISaleEventTemplate>(CreateService<ISaleEventTemplateService>(), parameters.ActionId);
                    container.SaleEvent = template == null ? null : CreateService<ISaleEventTemplateService>().CreateEventFromTemplate(template);
                    // True only when a template was found and its SaveChanges is true. A null
                    // template gives false.
                    container.UpdateTemplateOnSave = template?.SaveChanges == true;
                    break;
                case SaleEventContainerLoadingAction.OrderConvertedToEvent:
                    // The order object passed in the parameters is preferred, and SaleId is used
                    // only to fetch it when none is passed. If neither yields an order, SaleEvent
                    // stays null.
                    container.ConvertedSaleOrder = parameters.SaleOrder ?? Orders.GetItemById(parameters.SaleId);
                    container.SaleEvent = container.ConvertedSaleOrder == null ? null : Convert(Invoices.GetNewItem(), container.ConvertedSaleOrder);
                    break;
                case SaleEventContainerLoadingAction.QuoteConvertedToEvent:
                    // Same as the order case, with the quote as the source.
                    container.ConvertedSaleQuote = parameters.SaleQuote ?? Quotes.GetItemById(parameters.SaleId);
                    container.SaleEvent = container.ConvertedSaleQuote == null ? null : Convert(Invoices.GetNewItem(), container.ConvertedSaleQuote);
                    break;
                default:
                    // Only a blank invoice takes its layout and card from the parameters.
                    // Converted invoices take them from the source in Convert.
                    container.SaleEvent = Invoices.GetNewItem();
                    container.SaleEvent.LayoutType = parameters.SessionLayout;
                    container.SaleEvent.CardId = parameters.CardId;
                    break;
            }
            // A slip in the parameters forces the TimeBilling layout over whatever layout the
            // branch above set. That slip becomes the only one billed when the invoice is
            // recorded.
            if (container.SaleEvent != null && parameters.ActivitySlipTransaction != null)
            {
                container.SaleEvent.LayoutType = LayoutType.TimeBilling;
                container.ActivitySlipTransactions = new List<IActivitySlipTransaction> { parameters.ActivitySlipTransaction };
            }
            return Fill(container);
        }

        /// <summary>
        /// With isTemplate, only actionId is used. Otherwise only saleOrderId is used, and an
        /// unknown id returns null.
        /// </summary>
        public ISaleOrderContainer GetSaleOrderContainerById(int saleOrderId, bool isTemplate, int actionId)
        {
            if (isTemplate)
            {
                var template = Template<ISaleOrderTemplate>(CreateService<ISaleOrderTemplateService>(), actionId);
                return template == null ? null : Fill(new SaleOrderContainer { TemplateSource = template, SaleOrder = CreateService<ISaleOrderTemplateService>().CreateEventFromTemplate(template), IsInEditTemplateMode = true });
            }
            var order = Orders.GetItemById(saleOrderId);
            return order == null ? null : Fill(new SaleOrderContainer { SaleOrder = order });
        }

        /// <summary>A new order: blank, from a schedule, or converting the quote the parameters name.</summary>
        public ISaleOrderContainer GetCompositeObjectNewSaleOrderContainer(ISaleOrderResetParameters parameters)
        {
            var container = new SaleOrderContainer { ResetParameters = parameters, PaymentMethodId = parameters.LastPaymentMethodId != 0 ? parameters.LastPaymentMethodId : parameters.DefaultPaymentMethodId };
            // A null ActionId and an ActionId of 0 both skip the schedule. The schedule wins over
            // a conversion when both an action and a SaleId are given.
            if (parameters.ActionId.GetValueOrDefault() != 0)
            {
                var template = Template<ISaleOrderTemplate>(CreateService<ISaleOrderTemplateService>(), parameters.ActionId.Value);
                container.SaleOrder = template == null ? null : CreateService<ISaleOrderTemplateService>().CreateEventFromTemplate(template);
            }
            else if (parameters.SaleId.HasValue)
            {
                // The quote passed in is preferred over fetching by SaleId. A missing quote leaves
                // SaleOrder null.
                container.ConvertedSaleQuote = parameters.SaleQuote ?? Quotes.GetItemById(parameters.SaleId.Value);
                container.SaleOrder = container.ConvertedSaleQuote == null ? null : Convert(Orders.GetNewItem(), container.ConvertedSaleQuote);
            }
            else
            {
                // A blank order is made only when there is neither an action nor a SaleId.
                container.SaleOrder = Orders.GetNewItem();
                container.SaleOrder.LayoutType = parameters.SessionLayout;
                container.SaleOrder.CardId = parameters.CardId;
            }
            return Fill(container);
        }

        /// <summary>
        /// Follows the same rules as GetSaleOrderContainerById, for quotes.
        /// </summary>
        public ISaleQuoteContainer GetSaleQuoteContainerByid(int saleQuoteId, bool isTemplate, int actionId)
        {
            if (isTemplate)
            {
                var template = Template<ISaleQuoteTemplate>(CreateService<ISaleQuoteTemplateService>(), actionId);
                return template == null ? null : Fill(new SaleQuoteContainer { SaleQuoteTemplate = template, SaleQuote = CreateService<ISaleQuoteTemplateService>().CreateEventFromTemplate(template), IsInEditTemplateMode = true });
            }
            var quote = Quotes.GetItemById(saleQuoteId);
            return quote == null ? null : Fill(new SaleQuoteContainer { SaleQuote = quote });
        }

        public ISaleQuoteContainer GetCompositeObjectNewSaleQuoteContainer(ISaleQuoteResetParameters parameters)
        {
            // Quotes take no payment method, because a quote takes no payment.
            var container = new SaleQuoteContainer { ResetParameters = parameters };
            // Recurring quotes are chosen by the LoadRecurring flag, not by a nonzero action id.
            if (parameters.LoadRecurring)
            {
                var template = Template<ISaleQuoteTemplate>(CreateService<ISaleQuoteTemplateService>(), parameters.ActionId);
                container.SaleQuote = template == null ? null : CreateService<ISaleQuoteTemplateService>().CreateEventFromTemplate(template);
            }
            else
            {
                container.SaleQuote = Quotes.GetNewItem();
                container.SaleQuote.LayoutType = parameters.SessionLayout;
                container.SaleQuote.CardId = parameters.CardId;
            }
            return Fill(container);
        }

        /// <summary>The customer's freight tax code becomes the sale's default.</summary>
        public void UpdateContext(int cardId)
        {
            // An unknown card, or a card without selling details, gives 0.
            var freightTaxCodeId = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId)?.SellingDetails?.FreightTaxCodeId ?? 0;
            // Invoice containers, and a null container, are left unchanged.
            switch (_container)
            {
                case SaleOrderContainer order:
                    order.FreightTaxCodeId = freightTaxCodeId;
                    break;
                case SaleQuoteContainer quote:
                    quote.FreightTaxCodeId = freightTaxCodeId;
                    break;
            }
        }

        public int? GetDefaultLocationId()
        {
            var locations = Database.Table<Location>();
            // The primary location if there is one, else the first location, else null when there
            // are no locations.
            return (locations.FirstOrDefault(l => l.IsPrimary) ?? locations.FirstOrDefault())?.Id;
        }

        public void ResetCachedObjects()
        {
            RefreshCache();
        }

        public bool TryGetLookupObjectWithRefresh<T>(int id, out T value) where T : class, ILookupKey
        {
            return TryGetLookupObject(id, out value);
        }

        /// <summary>
        /// Has the screen put its sale in a container, stops at errors, lets listeners refuse
        /// warnings, then records the sale with what goes with it.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            // A new container is built, not _container. The sale to save reaches it only through
            // the SetContainerContents handlers, and _container keeps what the loader recorded
            // about conversions.
            ISaleContainer container = SaleFormType == EnterSalesFormType.SaleOrder ? new SaleOrderContainer()
                : SaleFormType == EnterSalesFormType.SaleQuote ? (ISaleContainer)new SaleQuoteContainer()
                : new SaleEventContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // The service's own checks are added after whatever the handlers reported.
            args.ValidationResults.AddRange(Check(container));
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                // Only the errors go into the exception. Any warnings in the same results are
                // dropped.
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts as true, so with no handler attached the save goes ahead despite
                // the warnings.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            // Freight not charged is no line of the sale.
            (SaleOf(container) as Sale)?.Lines.RemoveAll(l => l.LineType == EnterSalesLineTypes.Freight && l.Amount == 0 && l.TaxAmount == 0);
            // The recorded sale, or null when the filled container holds no sale.
            ISaleBase saved;
            switch (container)
            {
                case SaleQuoteContainer quote:
                    saved = quote.SaleQuote == null ? null : Record(quote);
                    break;
                case SaleOrderContainer order:
                    saved = order.SaleOrder == null ? null : Record(order);
                    break;
                default:
                    var invoice = (SaleEventContainer)container;
                    saved = invoice.SaleEvent == null ? null : Record(invoice);
                    break;
            }
            // A container without a sale records nothing and reports failure without raising
            // ProcessContainerSuccess.
            if (saved == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // These values are kept for the caller only after a sale was recorded.
            SavedSaleId = saved.Id;
            SavedSaleUId = saved.UID ?? Guid.Empty;
            SavedEventId = saved.EventId;
            SavedCardId = saved.CardId ?? 0;
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = saved };
        }

        /// <summary>The checks the sale's service makes when it is recorded, so warnings can be confirmed first.</summary>
        private IEnumerable<IUIValidationResult> Check(ISaleContainer container)
        {
            // Template edits are not validated, because they are written to the template rather
            // than recorded as a sale.
            var template = container is SaleQuoteContainer q ? q.IsInEditTemplateMode : container is SaleOrderContainer o ? o.IsInEditTemplateMode : ((SaleEventContainer)container).IsInEditTemplateMode;
            var sale = SaleOf(container);
            if (sale == null || template)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }
            // The service matching the sale's kind is used as its validator, so the checks here
            // are the ones that service applies.
            var validator = (IValidator)(sale is ISaleQuote ? (object)Quotes : sale is ISaleOrder ? (object)Orders : Invoices);
            var results = validator.Validate(sale, Enumerable.Empty<string>()).ToList();
            // Only orders and invoices have PaidToday. Quotes give 0, which skips the overpayment
            // check.
            var paidToday = (container as SaleOrderContainer)?.PaidToday ?? (container as SaleEventContainer)?.PaidToday ?? 0;
            var paidBefore = (sale as Sale)?.AmountPaid ?? 0;
            // For example, a total of 100, 30 already paid and 80 paid today give 110, which is
            // more than 100, so an error says 70 is still owed. A payment of exactly 70 passes.
            if (paidToday != 0 && paidToday + paidBefore > Services.Entities.SaleRules.Total((Sale)sale))
            {
                results.Add(new ValidationResult(Severity.Error, "PaidToday", string.Format("The payment of {0:N2} is more than the {1:N2} still owed on the sale.", paidToday, Services.Entities.SaleRules.Total((Sale)sale) - paidBefore)));
            }
            bool conversionIssue;
            return ModelUtils.ConvertIResultToUIResult(results, this, out conversionIssue);
        }

        private static ISaleBase SaleOf(ISaleContainer container)
        {
            // The first sale found among the three container kinds. It is null for a container
            // that holds none.
            return (container as SaleQuoteContainer)?.SaleQuote ?? (container as SaleOrderContainer)?.SaleOrder ?? (ISaleBase)((container as SaleEventContainer)?.SaleEvent);
        }

        private ISaleBase Record(SaleQuoteContainer container)
        {
            var quote = container.SaleQuote;
            var templates = CreateService<ISaleQuoteTemplateService>();
            // In edit-template mode the quote's values are copied into the template and the
            // template is saved. The quote itself is returned without being stored.
            if (container.IsInEditTemplateMode)
            {
                templates.CopyEventToTemplate(quote, container.TemplateOfEditTemplateSource);
                templates.UpdateItem(container.TemplateOfEditTemplateSource);
                return quote;
            }
            // A new quote is inserted and a stored one is updated, and the service's result is
            // what gets returned.
            return quote.IsNew ? Quotes.InsertItem(quote) : Quotes.UpdateItem(quote);
        }

        private ISaleBase Record(SaleOrderContainer container)
        {
            var order = container.SaleOrder;
            if (container.IsInEditTemplateMode)
            {
                var templates = CreateService<ISaleOrderTemplateService>();
                templates.CopyEventToTemplate(order, container.TemplateSource);
                templates.UpdateItem(container.TemplateSource);
                return order;
            }
            // Only a new order can convert a quote. The quote comes from the container the loader
            // kept, and it is captured before the insert.
            var convertedQuote = order.IsNew ? (_container as SaleOrderContainer)?.ConvertedSaleQuote : null;
            order = order.IsNew ? Orders.InsertItem(order) : Orders.UpdateItem(order);
            if (convertedQuote != null)
            {
                // The quote is removed only after the order was recorded, so an insert that throws
                // leaves the quote in place.
                RemoveConvertedQuote(convertedQuote.Id);
            }
            // Today's deposit goes into the linked bank account when the payment is marked as a
            // bank account, else into undeposited funds.
            var depositAccount = container.IsPaymentBankAccount ? LinkedAccountId(DefaultAccountSettingType.BankAccount) : LinkedAccountId(DefaultAccountSettingType.UndepositedFundsAccount);
            // The payment is applied through a line that names this order. A zero PaidToday
            // creates no payment.
            ReceivePayment(order, container.PaidToday, depositAccount, container.PaymentDetails, new ReceivePaymentToSaleOrderLine { SaleOrderId = order.Id });
            if (container.IsUpdateCustomerPaymentDetails)
            {
                // Nothing changes unless the card is found and payment details were given.
                UpdateCustomerPaymentDetails(order.CardId, container.PaymentDetails);
            }
            return order;
        }

        private ISaleBase Record(SaleEventContainer container)
        {
            var invoice = container.SaleEvent;
            if (container.IsInEditTemplateMode)
            {
                var templates = CreateService<ISaleEventTemplateService>();
                templates.CopyEventToTemplate(invoice, container.SaleEventTemplate);
                templates.UpdateItem(container.SaleEventTemplate);
                return invoice;
            }
            // What the invoice converts is known from when it was started; the screen's reset parameters describe the next new one.
            var started = invoice.IsNew ? _container as SaleEventContainer : null;
            // The converted order is read again from the table by id, so its stored AmountPaid is
            // used. It is null if that order no longer exists.
            var convertedOrder = started?.ConvertedSaleOrder == null ? null : Database.Table<SaleOrder>().FirstOrDefault(o => o.Id == started.ConvertedSaleOrder.Id);
            // The invoice is recorded before any payment, because each payment line needs the
            // invoice's Id.
            invoice = invoice.IsNew ? Invoices.InsertItem(invoice) : Invoices.UpdateItem(invoice);
            if (convertedOrder != null)
            {
                // The deposits paid on the order move from the deposits account onto the invoice it becomes (src: a payment from the invoice payment clearing account, "Transfer from deposits").
                ReceivePayment(invoice, convertedOrder.AmountPaid, LinkedAccountId(DefaultAccountSettingType.InvoicePaymentClearingAccount), null, new ReceivePaymentToSaleEventLine { SaleEventId = invoice.Id }, "Transfer from deposits");
                // The converted order is deleted once its deposits are moved, even when it had
                // none. With AmountPaid 0, ReceivePayment creates nothing.
                Database.Table<SaleOrder>().Remove(convertedOrder);
                Database.Save();
            }
            if (started?.ConvertedSaleQuote != null)
            {
                RemoveConvertedQuote(started.ConvertedSaleQuote.Id);
            }
            // Today's payment goes into the account the screen chose. A zero PaidToday creates no
            // payment.
            if (container.HasPayment)
            {
                ReceivePayment(invoice, container.PaidToday, container.AccountId, container.PaymentDetails, new ReceivePaymentToSaleEventLine { SaleEventId = invoice.Id });
            }
            // A back order is made only when at least one item line has nonzero back-ordered
            // units, and the new order is kept on the container.
            if (container.ItemLines != null && container.ItemLines.Any(l => l.UnitBackOrder != 0))
            {
                container.SaleOrdersByBackOrder = BackOrder(invoice, container.ItemLines);
            }
            // Each slip is tied to the invoice now that the invoice has an Id.
            if (container.ActivitySlipTransactions != null)
            {
                BillActivitySlips(invoice, container.ActivitySlipTransactions);
            }
            if (container.UpdateCustomerPaymentDetails)
            {
                UpdateCustomerPaymentDetails(invoice.CardId, container.PaymentDetails);
            }
            return invoice;
        }

        /// <summary>A quote made an order or an invoice is deleted when the preferences say so.</summary>
        private void RemoveConvertedQuote(int quoteId)
        {
            // The existence check skips a quote that has already been removed, for example when
            // two sales convert the same quote.
            if (CompanyPreferences.DeleteInvoiceQuote && Database.Table<SaleQuote>().Any(q => q.Id == quoteId))
            {
                Quotes.DeleteItem(quoteId);
            }
        }

        /// <summary>Records money received with the sale, into the account given, applied to the sale through the line given: an invoice's off its receivables, an order's held on the deposits collected account.</summary>
        private void ReceivePayment(ISaleBase sale, decimal amount, int? accountId, IPaymentDetails paymentDetails, IReceivePaymentEventLineBase line, string memo = null)
        {
            // A zero amount records no payment. Any nonzero amount, including a negative one, is
            // recorded.
            if (amount == 0)
            {
                return;
            }
            var payments = CreateService<IIntReceivePaymentEventService>();
            var payment = payments.GetNewItem();
            payment.CardId = sale.CardId;
            payment.DateOccurred = sale.DateOccurred;
            payment.AccountId = accountId;
            // When no memo is given, the memo is "Payment; " followed by the sale's number.
            payment.Memo = memo ?? "Payment; " + sale.EventId;
            payment.PaymentBankingDetails = paymentDetails;
            payment.Amount.Value = amount;
            // The payment is deposited into accountId and applied to the line's account. For an
            // invoice that is the invoice's own account, or else the linked receivables account.
            // For an order it is the collected deposits account. For example, 50 paid on an order
            // into the bank gives a 50 payment on the bank account with a 50 line on collected
            // deposits.
            line.AccountId = sale is ISaleEvent ? ((ISaleEvent)sale).AccountId ?? LinkedAccountId(DefaultAccountSettingType.AccountsReceivable) : LinkedAccountId(DefaultAccountSettingType.CollectedDeposits);
            line.Amount.Value = amount;
            payment.Lines.Add(line);
            payments.InsertItem(payment);
        }

        /// <summary>The units of items not shipped go on a new order for the customer, pending until they can be shipped.</summary>
        private ISaleOrder BackOrder(ISaleEvent invoice, IEnumerable<SaleEventItemLineObject> itemLines)
        {
            // The back order takes the invoice's customer, date, tax setting, PO and ship-to
            // address, always uses the item layout, and records the invoice's number it came from.
            var order = (SaleOrder)Orders.GetNewItem();
            order.CardId = invoice.CardId;
            order.DateOccurred = invoice.DateOccurred;
            order.LayoutType = LayoutType.Item;
            order.IsTaxInclusive = invoice.IsTaxInclusive;
            order.CustomerPO = invoice.CustomerPO;
            order.ShipToAddress = invoice.ShipToAddress;
            order.Memo = "Back order of " + invoice.EventId;
            order.Status = SaleOrderStatus.Pending;
            order.BackOrderedEventId = invoice.EventId;
            // Only lines with back-ordered units are carried over.
            foreach (var item in itemLines.Where(l => l.UnitBackOrder != 0))
            {
                var line = (SaleLine)Database.Copy(item.ItemLine);
                // The line's quantity becomes the back-ordered units, with no amount and no
                // further back order. For example, a line shipping 6 with 4 back-ordered becomes
                // an order line of quantity 4 and amount 0.
                line.Quantity = item.UnitBackOrder;
                line.BackOrder = 0;
                line.Amount = 0;
                order.Lines.Add(line);
            }
            // The order is stored here, before the invoice's remaining steps run.
            return Orders.InsertItem(order);
        }

        /// <summary>The slips billed are kept with the invoice that bills them.</summary>
        private void BillActivitySlips(ISaleEvent invoice, IEnumerable<IActivitySlipTransaction> transactions)
        {
            var service = CreateService<IActivitySlipTransactionService>();
            foreach (var transaction in transactions)
            {
                // Each slip is stamped with the invoice's id, customer and date, then inserted
                // when new or else updated.
                transaction.SaleEventId = invoice.Id;
                transaction.CustomerId = invoice.CardId;
                transaction.ActivitySlipTransactionDate = invoice.DateOccurred;
                var saved = transaction.IsNew ? service.InsertItem(transaction) : service.UpdateItem(transaction);
                // First needs the invoice row to exist, and it was inserted before this is called.
                // With several slips, the invoice keeps the id of the last one: slips 7 then 9
                // leave 9.
                var record = Database.Table<SaleEvent>().First(s => s.Id == invoice.Id);
                record.ActivitySlipTransactionId = saved.Id;
                invoice.ActivitySlipTransactionId = saved.Id;
            }
            // A single save commits the invoice rows changed in the loop.
            Database.Save();
        }

        private void UpdateCustomerPaymentDetails(int? cardId, IPaymentDetails paymentDetails)
        {
            // A null cardId matches no card, so nothing is saved.
            var card = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            if (card != null && paymentDetails != null)
            {
                card.PaymentDetails = Database.Copy(paymentDetails);
                Database.Save();
            }
        }

        /// <summary>A new sale of another kind taking the quote's or order's customer, terms (due on the day they give, as shown) and lines.</summary>
        private T Convert<T>(T sale, ISaleBase from) where T : class, ISaleBase
        {
            // Both the new sale and the source must be Sale objects, or the casts throw.
            var target = (Sale)(object)sale;
            var source = (Sale)(object)Database.Copy(from);
            target.CardId = source.CardId;
            target.DateOccurred = source.DateOccurred;
            target.CustomerPO = source.CustomerPO;
            target.Memo = source.Memo;
            target.IsTaxInclusive = source.IsTaxInclusive;
            target.LayoutType = source.LayoutType;
            target.CreditTerms = source.CreditTerms;
            // The due date comes from the source's credit terms, counted from the source's date,
            // not from today.
            target.DueDate = new UICreditTerms(source.CreditTerms).DueDate(source.DateOccurred);
            target.ForeignCurrencyId = source.ForeignCurrencyId;
            target.CurrencyExchangeRate = source.CurrencyExchangeRate;
            target.CategoryId = source.CategoryId;
            target.ShipToAddress = source.ShipToAddress;
            target.Comment = source.Comment;
            target.ShippingMethodId = source.ShippingMethodId;
            target.SalesPersonId = source.SalesPersonId;
            target.ReferralSourceId = source.ReferralSourceId;
            target.PromisedDate = source.PromisedDate;
            target.JournalMemo = source.JournalMemo;
            target.InvoiceDelivery = source.InvoiceDelivery;
            // The new sale takes the copied source's whole line list, freight and activity lines
            // included.
            target.Lines = source.Lines;
            return sale;
        }

        private T Template<T>(IBusinessObjectService<T> templates, int actionId) where T : class
        {
            // Returns null when the action is missing. Otherwise it is the template the action
            // names, or null if that template is missing.
            var action = CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            return action == null ? null : templates.GetItemById(action.TemplateId);
        }

        private int? LinkedAccountId(DefaultAccountSettingType type)
        {
            // The account of the first default setting of that type, or null when there is no such
            // setting.
            return Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == type)?.AccountId;
        }

        /// <summary>Adds the next numbers, the deposit accounts, the activities of the lines and whether stock is kept in several locations.</summary>
        private T Fill<T>(T container) where T : ISaleContainer
        {
            // Stock counts as kept in several locations only when there are at least two
            // locations. One location gives false.
            var locations = Database.Table<Location>().Count;
            container.IsMultiLocationExists = locations > 1;
            var bank = LinkedAccountId(DefaultAccountSettingType.BankAccount);
            var undeposited = LinkedAccountId(DefaultAccountSettingType.UndepositedFundsAccount);
            var accounts = Database.Table<Account>();
            var activities = Database.Table<Activity>();
            // A freight line is added only to a stored sale with the service or item layout. New
            // sales and other layouts are left unchanged.
            if (SaleOf(container) is Sale stored && !stored.IsNew && (stored.LayoutType == LayoutType.Service || stored.LayoutType == LayoutType.Item) && stored.Lines.All(l => l.LineType != EnterSalesLineTypes.Freight))
            {
                // A sale recorded without freight takes freight again as a new one does.
                stored.Lines.Add(Services.Entities.SaleRules.NewLine(Database, EnterSalesLineTypes.Freight));
            }
            switch ((ISaleContainer)container)
            {
                case SaleEventContainer invoice:
                    // Next numbers are asked for at every load, so they reflect sales recorded
                    // since the last load.
                    invoice.NextSaleEventId = Invoices.GetNextEventId();
                    invoice.NextMiscSaleEventId = Invoices.GetNextMiscEventId();
                    // Each linked account is found by its id. It is null when no default is set or
                    // that account is missing.
                    invoice.BankAccount = accounts.FirstOrDefault(a => a.Id == bank);
                    invoice.UnDepositedFundAccount = accounts.FirstOrDefault(a => a.Id == undeposited);
                    // The payment details start with only the container's payment method.
                    invoice.PaymentDetails = new CardPaymentDetails { PaymentMethodId = invoice.PaymentMethodId };
                    // Every loaded invoice is marked as taking a payment.
                    invoice.HasPayment = true;
                    invoice.LineActivities = LineActivities(invoice.SaleEvent, activities);
                    // Each activity is paired with its own rate.
                    invoice.Activities = invoice.LineActivities.Select(a => new KeyValuePair<IActivity, decimal?>(a, a.Rate)).ToList();
                    invoice.CostPerHourBySlipId = new Dictionary<int, decimal>();
                    break;
                case SaleOrderContainer order:
                    order.NextSaleOrderId = Orders.GetNextEventId();
                    order.NextMiscSaleOrderId = Orders.GetNextMiscEventId();
                    order.BankAccount = accounts.FirstOrDefault(a => a.Id == bank);
                    order.UndepositedFundsAccount = accounts.FirstOrDefault(a => a.Id == undeposited);
                    order.PaymentDetails = new CardPaymentDetails { PaymentMethodId = order.PaymentMethodId };
                    order.LineActivities = LineActivities(order.SaleOrder, activities);
                    break;
                case SaleQuoteContainer quote:
                    quote.NextSaleQuoteId = Quotes.GetNextEventId();
                    quote.NextMiscSaleQuoteId = Quotes.GetNextMiscEventId();
                    quote.LineActivities = LineActivities(quote.SaleQuote, activities);
                    break;
            }
            // The filled container replaces any earlier one. Record relies on it to find
            // conversions, so loading another sale changes what the next save converts.
            _container = container;
            return container;
        }

        private IEnumerable<IActivity> LineActivities(ISaleBase sale, IEnumerable<Activity> activities)
        {
            // A null sale, or a sale with no activity lines, gives an empty list. An activity used
            // on several lines appears once, because the filter runs over the activities.
            var ids = sale?.SaleLines.Where(l => l.ActivityId.HasValue).Select(l => l.ActivityId.Value).ToList() ?? new List<int>();
            return activities.Where(a => ids.Contains(a.Id)).Select(a => (IActivity)Database.Copy(a)).ToList();
        }

        /// <summary>The documents linked to the sale of that id, of the kind the screen enters.</summary>
        public IConveyLinkedDocumentsContainer GetLinkedDocument(int saleId)
        {
            // Searches the orders, quotes or invoices table according to the form kind. A sale
            // that is not found gives a null UID, and LinksOf then returns nothing.
            var sale = SaleFormType == EnterSalesFormType.SaleOrder ? (Sale)Database.Table<SaleOrder>().FirstOrDefault(s => s.Id == saleId)
                : SaleFormType == EnterSalesFormType.SaleQuote ? (Sale)Database.Table<SaleQuote>().FirstOrDefault(s => s.Id == saleId)
                : Database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleId);
            var links = LinksOf(sale?.UID?.ToString()).ToList();
            // The first link is kept whole, and the documents of all links are returned as an
            // array.
            return new ConveyLinkedDocumentsContainer { LinkedDocument = links.FirstOrDefault(), LinkedDocuments = links.Select(l => l.Document).ToArray() };
        }

        public void LinkDocument(ILinkedDocument toLink)
        {
            // The new row's Document is rebuilt from the given one. Missing relationships become
            // an empty list.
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

        /// <summary>Removes the document's link to the sale; the errors say why when nothing was linked.</summary>
        public IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink)
        {
            var links = Database.Table<LinkedDocument>();
            // A link matches on both the document and the sale's UID. Every match is removed,
            // duplicates included.
            var found = links.Where(l => l.DocumentId == toUnlink.DocumentId && l.BusinessEventUid == toUnlink.BusinessEventUid).ToList();
            if (!found.Any())
            {
                // This message is returned when no link matched, and nothing is saved in that
                // case.
                return new[] { "The document is not linked to this sale." };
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
            // The first linked document with that id, whichever sale it is linked to. It is null
            // when there is none.
            return Database.Table<LinkedDocument>().Select(l => l.Document).FirstOrDefault(d => d != null && d.DocumentId == documentId);
        }

        /// <summary>The documents linked to the order are linked to the invoice it becomes too.</summary>
        public IDocument[] CopyLinkedDocumentsFromOrderToInvoice(Guid orderUid, Guid invoiceUid, Guid lifecycleUid)
        {
            var links = Database.Table<LinkedDocument>();
            // The order's links are read into a list before any new row is added, so the copies
            // are not themselves copied again. Each copy is typed as an invoice document and
            // points at the invoice and lifecycle given.
            var copies = LinksOf(orderUid.ToString()).ToList().Select(l => new LinkedDocument
            {
                DocumentId = l.DocumentId,
                Document = l.Document,
                BusinessEventUid = invoiceUid.ToString(),
                BusinessEventLifecycleUid = lifecycleUid,
                DocType = InTrayDocumentType.Invoice
            }).ToList();
            foreach (var copy in copies)
            {
                links.Add(copy);
            }
            Database.Save();
            return copies.Select(c => (IDocument)c.Document).ToArray();
        }

        private IEnumerable<LinkedDocument> LinksOf(string businessEventUid)
        {
            // A null UID matches no link.
            return Database.Table<LinkedDocument>().Where(l => businessEventUid != null && l.BusinessEventUid == businessEventUid);
        }
    }
}
