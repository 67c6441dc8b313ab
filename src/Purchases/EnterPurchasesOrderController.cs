/*
 * Drives the purchase-order entry screen on top of the shared enter-purchases base controller.
 * GetNewItem reads the entry parameters to pick a load action: blank, recurring, template edit, or
 * a conversion from a quote, receive-item, inventory item, sales invoice, sales order or sales
 * quote. GetResetParameters turns that action into reset parameters, and the context uses them to
 * build a purchase-order container. The conversion flags set in GetNewItem are read later by
 * OnAfterDataRecordCreated, so the two must run in that order. OnAfterDataRecordCreated and
 * OnAfterDataRecordLoaded copy supplier, currency, account ids and the next event id from the
 * container into the UI record. Before a save, SetContainerWithObjectsToProcess copies the record
 * back into the container; after a successful save the last-used values are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Reporting;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.OrderQuote;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Utils.Cards;
using VALNEVIK.Huxley.UI.Framework.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Purchase-order variant of the enter-purchases controller. Members used here but not declared
    /// here, such as DataRecord, EntInfo, ObjectService, TemplateService and the LastUsed values,
    /// come from the base class.
    /// </summary>
    public class EnterPurchasesOrderController : EnterPurchasesControllerBase<IIntPurchaseOrderService, IPurchaseOrder, UIPurchaseOrderPaymentList, UIPurchaseOrderPayment, IPurchaseOrderTemplateService, IPurchaseOrderTemplate>
    {
        /// <summary>
        /// Secondary validation code that SaveChangesPreValidateObjectsToSave removes from the
        /// results when the order already has a receive-item event.
        /// </summary>
        private const int InvalidInventoryAssetAccountCode = 4317;

        /// <summary>
        /// Action id of the template being edited. It is set only in EditTemplate mode and stays 0
        /// otherwise. It is copied into the container as ActionId on every save.
        /// </summary>
        int _actionId;
        /// <summary>
        /// Order that CreateTemplateFromEvent works on. When some items were already received, it
        /// is replaced by the copy from GetDuplicatePOWithoutRI before the template is built.
        /// </summary>
        public IPurchaseOrder newPO;
        /// <summary>
        /// Load action taken from the entry parameters in OnAfterDataRecordCreated and exposed
        /// through PurchasesLoadAction; it stays at its default when neither parameter shape
        /// matches.
        /// </summary>
        private PurchasesLoadActionParameter _purchasesLoadAction;
        /// <summary>
        /// Customer from the sales order or quote this order was created from.
        /// SetDefaultValuesForCard uses it to build the default memo. GetNewItem clears it on every
        /// non-recurring new item.
        /// </summary>
        private ICustomer _originalSalesCustomer;
        /// <summary>
        /// Once true, EntityInfo_GetPurchaseRegisterLoadAction returns NoAction, so the conversion
        /// parameters are not acted on a second time.
        /// </summary>
        private bool _alreadyConverted; // Indicates that the document has already been converted to a purchase order.
        /// <summary>
        /// Zero means the bank and electronic-payment account ids have not been read yet. The first
        /// OnAfterDataRecordCreated reads both from the container and defaults to bank payment.
        /// Later records keep those ids and the chosen payment kind.
        /// </summary>
        private int _bankAccountID;
        private int _electronicPaymentAccountID;
        private bool _isBank;
        private bool _isElectronicPayment;
        /// <summary>
        /// Layout requested through SetLayoutType. When it has a value, GetSessionLayout returns it
        /// instead of reading the session store.
        /// </summary>
        private LayoutType? _layoutToSet;
        /// <summary>
        /// Set only inside SetLayoutType when a switch crosses into or out of Misc, and cleared
        /// again before that method returns.
        /// </summary>
        private bool _overrideRegenNextEventId;
        private IPayBillEventService _payBillEventService;
        /// <summary>
        /// Cached answer for IsHybridLayout; null until it is first computed while a record exists.
        /// </summary>
        private bool? _isHybridLayout;
        /// <summary>
        /// Event id shown to the user. Null means EventIdRead reads the next id from the container
        /// the next time it is asked.
        /// </summary>
        private string _lastEventIdRead;

        /// <summary>
        /// Default constructor; it passes a new MessageBoxAlert to the main constructor.
        /// </summary>
        public EnterPurchasesOrderController()
            : this(new MessageBoxAlert())
        {
        }

        /// <summary>
        /// When false, a successful save leaves LastUsedComment and LastUsedDateOccurred unchanged;
        /// LastUsedTaxInclusive is still updated.
        /// </summary>
        private bool _setLastUsedParameters = true;

        public EnterPurchasesOrderController(IMessageBoxAlert messageBoxAlert)
            : base(messageBoxAlert)
        {
        }

        /// <summary>
        /// Shadows the base Context with the purchase-entry context type, so the purchase-order
        /// container calls below can be made without casting.
        /// </summary>
        private new IEnterPurchaseContext Context => base.Context;

        /// <summary>
        /// Uses a direct cast, so it throws InvalidCastException if the current container is not a
        /// purchase-order container. The `as` checks elsewhere avoid this.
        /// </summary>
        private IPurchaseOrderContainer Container => (IPurchaseOrderContainer)Context.GetContainerObject();

        /// <summary>
        /// Clears the recurring and template-edit state, then switches into one of those modes only
        /// for a PurchaseOrderEvents schedule passed at parameter index 1 together with an action
        /// at index 2.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            LoadRecurringOnGetNewItem = false;
            RecurringSource = null;
            IsInEditTemplateMode = false;

            // At least three parameters are needed so that indices 1 and 2 exist; shorter
            // parameter arrays leave the controller in plain mode.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() >= 3)
            {
                var pOTemplate = EntInfo.Parameters[1] as IScheduleList;
                // Converting with `as` to the nullable enum gives null when index 2 holds anything
                // else, which the null check below rejects.
                var action = EntInfo.Parameters[2] as PurchaseOrderActionParameter?;
                if (pOTemplate != null && action != null && pOTemplate.TemplateType == TemplateType.PurchaseOrderEvents)
                {
                    switch (action.Value)
                    {
                        // The recurring schedule's ActionId later becomes the ReferenceId in
                        // GetResetParameters. MustExitOnSave also turns off SaveWithReset when the
                        // order is saved.
                        case PurchaseOrderActionParameter.ProcessWithRecurring:
                            RecurringSource = pOTemplate;
                            IsInRecurringMode = true;
                            LoadRecurringOnGetNewItem = true;
                            MustExitOnSave = true;
                            break;
                        // GetDataObject loads the order by this template's ActionId rather than by
                        // EntInfo.Id while IsInEditTemplateMode is set.
                        case PurchaseOrderActionParameter.EditTemplate:
                            _actionId = pOTemplate.ActionId;
                            EditTemplateSource = pOTemplate;
                            IsInEditTemplateMode = true;
                            MustExitOnSave = true;
                            break;
                    }
                }
            }
        }

        public override void CopyEventToTemplate(IPurchaseOrder evt, IPurchaseOrderTemplate template)
        {
            TemplateService.CopyEventToTemplate(evt, template);
        }

        /// <summary>
        /// Builds the order from the template. On a single-location company it then normalises
        /// item-line locations, because the location controls are not shown there.
        /// </summary>
        public override IPurchaseOrder CreateEventFromTemplate(IPurchaseOrderTemplate template)
        {
            var purchaseOrder = TemplateService.CreateEventFromTemplate(template);

            // If the company is multilocation keep the locations as they are
            if (IsMultiLocation)
            {
                return purchaseOrder;
            }

            // Otherwise inventoried items get the default location and the others get none
            foreach (var purchaseOrderItemLine in purchaseOrder.Lines.OfType<IPurchaseOrderItemLine>())
            {
                // Get item from cache, if it is found set its location
                IItemLookup itemLookup;

                // A null ItemId is looked up as 0. Lines whose item is not in the lookup cache
                // keep the location that came from the template.
                if (Context.TryGetLookupObject<IItemLookup>(purchaseOrderItemLine.ItemId ?? 0, out itemLookup))
                {
                    if (itemLookup.IsInventoried)
                    {
                        purchaseOrderItemLine.LocationId = Context.GetDefaultLocationId();
                    }
                    else
                    {
                        purchaseOrderItemLine.LocationId = null;
                    }
                }
            }

            return purchaseOrder;
        }

        /// <summary>
        /// Every product other than MAS is treated as single-location. Otherwise the container's
        /// cached flag is used when a record is loaded and the flag is set; in every other case the
        /// location service is queried.
        /// </summary>
        private bool IsMultiLocation
        {
            get
            {
                // This function is required to know how to show/hide location controls
                // (which are required only when the company is multilocation).

                if (Context.ProductProfile.ProductCode != ProductCode.MAS) return false;

                // if called during converting, it will be false since datarecord is null
                if (DataRecord != null)
                {
                    if (Container.IsMultiLocationExists != null)
                    {
                        return Container.IsMultiLocationExists.Value;
                    }
                }

                // if called with no object, check if the company is multilocation from DB.
                return Context.CreateService<IPresentationLocationService>(false).IsMultiLocation();
            }
        }

        /// <summary>
        /// Without received items, the template is built straight from evt. Otherwise each item
        /// line of the duplicate gets its Amount and UnitAmount recomputed from the matching UI
        /// line before the template is created.
        /// </summary>
        public override IPurchaseOrderTemplate CreateTemplateFromEvent(IPurchaseOrder evt)
        {
            newPO = evt;

            // Logic: If there is an item that has been received. Make duplicate PO without RI.
            if (!DataRecord.HasReceivedSomeItem)
            {
                return TemplateService.CreateTemplateFromEvent(newPO);
            }

            newPO = ObjectService.GetDuplicatePOWithoutRI(evt);

            // counter advances on every line, not only item lines, so it picks the UI line at the
            // same position; newPO.Lines and DataRecord.Lines must be in the same order.
            var counter = 0;
            foreach (var lineBase in newPO.Lines)
            {
                var purchasesOrderItemLine = lineBase as IPurchaseOrderItemLine;
                if (purchasesOrderItemLine != null)
                {
                    var purchasesOrderItemLineUI = (UIPurchaseOrderItemLine)DataRecord.Lines.ElementAt(counter);

                    // calculating Amount & UnitAmount for each scenario b4 setting value to templateservice.
                    purchasesOrderItemLine.Amount.Value = decimal.Round(purchasesOrderItemLineUI.BusinessObject.UnitAmount.Value * purchasesOrderItemLineUI.UnitCount * (decimal.One - purchasesOrderItemLineUI.BusinessObject.PercentDiscount / 100), 2);
                    // Worked example: UnitAmount 10, UnitCount 3 and a 10 percent discount give 10
                    // × 3 × 0.9 = 27.00 in the line above, and UnitAmount stays 10 here.
                    purchasesOrderItemLine.UnitAmount.Value = purchasesOrderItemLineUI.BusinessObject.UnitAmount.Value;
                    int index = newPO.Lines.IndexOf(purchasesOrderItemLine);

                    // For tax-exclusive records SetTax gets only the tax code. For tax-inclusive
                    // records the rounded amount computed from the UI line is passed explicitly.
                    if (DataRecord.IsTaxExclusive)
                    {
                        ObjectService.SetTax(newPO, index, purchasesOrderItemLineUI.TaxCode.BusinessObject);
                    }

                    else
                    {
                        // in order to prevent rounding error..because after set tax UnitAmount will be set to 0 unable to recalculate Amount here.
                        decimal amount = purchasesOrderItemLineUI.UnitAmount * purchasesOrderItemLine.UnitCount * (decimal.One - purchasesOrderItemLineUI.PercentDiscount / 100);
                        ObjectService.SetTax(newPO, index, purchasesOrderItemLineUI.TaxCode.BusinessObject, decimal.Round(amount, 2));
                    }

                    // Derives UnitAmount back from the rounded Amount after SetTax. Continuing the
                    // example, 27 / 3 / 0.9 gives 10 again.
                    purchasesOrderItemLine.UnitAmount.Value = purchasesOrderItemLine.Amount.Value / purchasesOrderItemLine.UnitCount / (decimal.One - purchasesOrderItemLine.PercentDiscount / 100);
                }
                counter++;
            }

            return TemplateService.CreateTemplateFromEvent(newPO);
        }

        /// <summary>
        /// Falls back to the base layout when no record exists yet, for example while an order is
        /// being converted.
        /// </summary>
        public override LayoutType GetCurrentLayoutType()
        {
            if (DataRecord != null)
            {
                return DataRecord.EnterPurchasesLayoutType;
            }
            return base.GetCurrentLayoutType();
        }

        /// <summary>
        /// Returns the business object's property bag when a record exists, otherwise the base
        /// value.
        /// </summary>
        public override IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            if (DataRecord != null)
            {
                return DataRecord.BusinessObject.Properties;
            }
            return base.GetCurrentProperties();
        }

        /// <summary>
        /// Does this order have a Receive Item event against it?
        /// </summary>
        public override bool OrderCantBeChanged
        {
            // A new order is never locked and a reversal always is. Otherwise the answer comes
            // from the container, or from the receive-item service by order id when no
            // purchase-order container is present.
            get
            {
                if (DataRecord.IsNew)
                {
                    return false;
                }
                if (IsReversal)
                {
                    return true;
                }
                var container = this.Context.GetContainerObject() as IPurchaseOrderContainer;

                return container?.IsReceiveItemHasReversal ?? ReceiveItemEventService.IsReceiveItemHasReversalByOrderId(DataRecord.Id);
            }
        }

        /// <summary>
        /// Is this a reversed event?
        /// </summary>
        /// <value>True = reversed event. False otherwise</value>
        public bool IsReversal
        {
            // A new order is never a reversal. Otherwise the container's flag is used, or the
            // receive-item service by order id when the container is not a purchase-order
            // container.
            get
            {
                if (DataRecord.IsNew)
                {
                    return false;
                }
                var container = this.Context.GetContainerObject() as IPurchaseOrderContainer;
                if (container != null)
                {
                    return container.IsReceiveItemReversal;
                }

                return ReceiveItemEventService.IsReceiveItemReversalByOrderId(DataRecord.Id);
            }
        }

        /// <summary>
        /// New orders never have payments. Otherwise the foreign paid-to-date is used when the
        /// order has a foreign currency, and the local paid-to-date when it does not. Any nonzero
        /// value counts as a payment.
        /// </summary>
        public override bool HasPayments()
        {
            if (this.EntInfo.Mode == EditMode.New)
            {
                return false;
            }

            return (Convert.ToDecimal(DataRecord.ForeignCurrencyId == null ? DataRecord.PaidToDate : DataRecord.PaidToDateForeign) != decimal.Zero);
        }

        /// <summary>
        /// Sums UnitReceived over the item lines only. For example, received counts of 0 and 2 give
        /// 2, which is more than zero, so the result is true; new orders always give false.
        /// </summary>
        public override bool HasReceivedAtleastOneItem
        {
            get
            {
                if (this.EntInfo.Mode == EditMode.New)
                {
                    return false;
                }
                return DataRecord.Lines.OfType<UIPurchaseOrderItemLine>().Sum(x => x.UnitReceived) > decimal.Zero;
            }
        }

        public override PurchasesLoadActionParameter PurchasesLoadAction
        {
            get { return _purchasesLoadAction; }
        }

        /// <summary>
        /// The session value is stored as an int, and the company's default purchase layout is the
        /// fallback. A stored number outside LayoutType gives Service, since that is the only
        /// fallback the container accepts.
        /// </summary>
        private LayoutType GetSessionLayout()
        {
            // The new layout has been set explicitly - no need to look it up...
            if (_layoutToSet.HasValue)
            {
                return _layoutToSet.Value;
            }

            // Respect user's session settings... Use the session store first to retrieve the layout...
            var sessionLayoutValue = SessionStore.Get(Base.StoreKeys.PURCHASES_LAYOUT, (int)((PurchaseLayoutType)CompanySettings.DefaultPurchaseLayout).ToLayoutType());

            // Only defined type with in the enum is supported by the PO container.
            if (!Enum.IsDefined(typeof(LayoutType), sessionLayoutValue))
            {
                return LayoutType.Service;
            }

            return (LayoutType)sessionLayoutValue;
        }

        /// <summary>
        /// Reads the register load action at parameter index 3, but only when index 0 holds an
        /// EnterPurchasesFormType. Once a conversion has run, it always returns NoAction.
        /// </summary>
        private PurchaseRegisterLoadAction EntityInfo_GetPurchaseRegisterLoadAction()
        {
            // During regular copy and edit, No Action will be recognized.
            if (_alreadyConverted) return PurchaseRegisterLoadAction.NoAction;

            if (EntInfo.GetParameterType(0) != typeof(EnterPurchasesFormType)) return PurchaseRegisterLoadAction.NoAction;

            return EntInfo.GetParameter<PurchaseRegisterLoadAction>(3);
        }

        /// <summary>
        /// Packs the card id, load action, reference id, reference object, session layout and item
        /// summary for the container. Recurring mode takes precedence over any register action.
        /// Each branch sets all six fields, so none carry over from an earlier call.
        /// </summary>
        private IPurchaseOrderResetParameters GetResetParameters(int? cardId, PurchaseRegisterLoadAction action)
        {
            IPurchaseOrderResetParameters container = new PurchaseOrderResetParameters();

            if (LoadRecurringOnGetNewItem)
            {
                container.CardId = cardId;
                container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.PurchaseOrderScheduler;
                container.ReferenceId = RecurringSource.ActionId;
                container.ReferenceObject = null;
                container.SessionLayout = GetSessionLayout();
                container.ItemSummary = null;
            }
            else
            {
                switch (action)
                {
                    case PurchaseRegisterLoadAction.ChangeQuoteToOrder:
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.ChangeQuoteToOrder;
                        // The conversion cases read the source document's id from parameter index
                        // 1 and the source object from index 4.
                        container.ReferenceId = EntInfo.GetParameter<int>(1);
                        container.ReferenceObject = EntInfo.GetBusinessObject<IPurchaseQuote>(4);
                        container.SessionLayout = GetSessionLayout();
                        container.ItemSummary = null;
                        break;
                    case PurchaseRegisterLoadAction.ChangeReceiveToOrder:
                        //  Change Receive Item to Purchase Order
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.ChangeReceiveToOrder;
                        container.ReferenceId = EntInfo.GetParameter<int>(1);
                        container.ReferenceObject = null;
                        container.SessionLayout = GetSessionLayout();
                        container.ItemSummary = null;
                        break;
                    case PurchaseRegisterLoadAction.CreateOrderFromInventoryItem:
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.CreateOrderFromInventoryItem;
                        container.ReferenceId = EntInfo.GetParameter<int>(1);
                        container.ReferenceObject = EntInfo.GetParameter<IEnumerable<int>>(4);
                        container.SessionLayout = GetSessionLayout();
                        container.ItemSummary = null;
                        break;
                    // The sales-invoice case has no single source document: ReferenceId is 0, and
                    // the build-or-buy summaries at parameter index 1 are passed as ItemSummary
                    // instead.
                    case PurchaseRegisterLoadAction.CreateOrderFromSalesInvoice:
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.CreateOrderFromSales;
                        container.ReferenceId = 0;
                        container.ReferenceObject = null;
                        container.ItemSummary = EntInfo.GetParameter<IList<IBuildOrBuySummary>>(1);
                        container.SessionLayout = GetSessionLayout();
                        break;
                    case PurchaseRegisterLoadAction.CreateOrderFromSalesOrder:
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.CreateOrderFromSalesOrder;
                        container.ReferenceId = EntInfo.GetParameter<int>(1);
                        container.ReferenceObject = EntInfo.GetBusinessObject<ISaleOrder>(4);
                        container.SessionLayout = GetSessionLayout();
                        container.ItemSummary = null;
                        break;
                    case PurchaseRegisterLoadAction.CreateOrderFromSalesQuote:
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.CreateOrderFromSalesQuote;
                        container.ReferenceId = EntInfo.GetParameter<int>(1);
                        container.ReferenceObject = EntInfo.GetBusinessObject<ISaleQuote>(4);
                        container.SessionLayout = GetSessionLayout();
                        container.ItemSummary = null;
                        break;
                    default:
                        container.CardId = cardId;
                        container.PurchaseOrderLoadAction = PurchaseOrderLoadAction.Default;
                        container.ReferenceId = 0;
                        container.ReferenceObject = null;
                        container.SessionLayout = GetSessionLayout();
                        container.ItemSummary = null;
                        break;
                }
            }

            return container;
        }

        /// <summary>
        /// The card id at index 0 is returned only when index 1 is a PurchasesLoadActionParameter.
        /// For regular copy and edit entries the result is null.
        /// </summary>
        protected int? EntityInfo_GetCardId()
        {
            // During regular copy and edit, null will be returned
            if (EntInfo.GetParameterType(1) != typeof(PurchasesLoadActionParameter)) return null;

            return EntInfo.GetParameter<int>(0);
        }

        /// <summary>
        /// The context container is reset first, so the new container is built only from the reset
        /// parameters. A missing container or order throws an Unknown UI exception.
        /// </summary>
        public override IPurchaseOrder GetNewItem()
        {
            // Reset container...
            Context.ResetContainer();

            var cardId = EntityInfo_GetCardId();
            var action = EntityInfo_GetPurchaseRegisterLoadAction();

            var resetParameter = GetResetParameters(cardId, action);

            var container = Context.GetCompositeObjectNewPurchaseOrderContainer(resetParameter);
            if (container?.PurchaseOrder == null)
            {
                throw new HuxleyUIException(UIExceptionCode.Unknown);
            }

            // The conversion flags set here are read by OnAfterDataRecordCreated and by later
            // calls to EntityInfo_GetPurchaseRegisterLoadAction. Recurring loads leave them
            // unchanged.
            if (!LoadRecurringOnGetNewItem)
            {
                _originalSalesCustomer = null; // in order to reset it
                switch (action)
                {
                    case PurchaseRegisterLoadAction.ChangeQuoteToOrder:
                        // A quote converted to an order takes today's client date instead of the
                        // quote's date.
                        container.PurchaseOrder.DateOccurred = DateUtility.NowForClient();
                        _isConvertedFromQuote = true;
                        _alreadyConverted = true;
                        _isConverted = true;
                        break;
                    case PurchaseRegisterLoadAction.ChangeReceiveToOrder:
                        _isConvertedFromPurchaseOrderToReceiveItem = false;
                        _isConvertedFromQuote = false;
                        _alreadyConverted = true;
                        _isConverted = true;
                        break;
                    // CreateOrderFromInventoryItem does not set _alreadyConverted. The load-action
                    // check in OnAfterDataRecordCreated therefore still sees this action and skips
                    // the last-used tax-inclusive setting.
                    case PurchaseRegisterLoadAction.CreateOrderFromInventoryItem:
                        _isCreatedFromSaleOrItem = true;
                        MustExitOnSave = true;
                        break;
                    case PurchaseRegisterLoadAction.CreateOrderFromSalesInvoice:
                        _isCreatedFromSaleOrItem = true;
                        _alreadyConverted = true;
                        _isConverted = false;
                        break;
                    case PurchaseRegisterLoadAction.CreateOrderFromSalesOrder:
                        // The sales customer is kept so the default memo can name who the purchase
                        // is for.
                        _originalSalesCustomer = container.ConvertedSalesCustomerId;
                        _isCreatedFromSaleOrItem = true;
                        _alreadyConverted = true;

                        break;
                    case PurchaseRegisterLoadAction.CreateOrderFromSalesQuote:
                        _originalSalesCustomer = container.ConvertedSalesCustomerId;
                        _isCreatedFromSaleOrItem = true;
                        _alreadyConverted = true;
                        break;
                    default:
                        _isConverted = false;
                        break;
                }
            }

            return container.PurchaseOrder;
        }

        /// <summary>
        /// Reads the UI quote at parameter index 4 and throws an Unknown UI exception when it is
        /// absent. It is used only for quote-to-order conversions.
        /// </summary>
        private UIPurchaseQuote GetPurchaseQuote()
        {
            var quote = EntInfo.GetParameter<UIPurchaseQuote>(4, null);
            if (quote == null)
            {
                throw new HuxleyUIException(UIExceptionCode.Unknown);
            }
            return quote;
        }

        /// <summary>
        /// Runs after a new record is built, and relies on the flags GetNewItem has just set. The
        /// order of steps matters: the layout is taken over before freight lines are made, and the
        /// account ids are captured once.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIPurchaseOrderPayment dataRecord)
        {
            var container = (IPurchaseOrderContainer)Context.GetContainerObject();
            // Misc layouts use their own numbering, so the next Misc event id is read for them and
            // the regular next id for every other layout.
            _lastEventIdRead = GetCurrentLayoutType() == LayoutType.Misc ? container.NextMiscEventId : container.NextEventId;

            // If converted from a quote, take over the quote's layout.
            if (_isConvertedFromQuote && _alreadyConverted && _isConverted)
            {
                var purchaseQuote = GetPurchaseQuote();
                dataRecord.EnterPurchasesLayoutType = purchaseQuote.EnterPurchasesLayoutType;
            }

            if (!_isConverted)
            {
                // Converted records keep their date. Other records take the date at parameter
                // index 5, with LastUsedDateOccurred passed as the fallback.
                dataRecord.DateOccurred = EntInfo.GetParameter<DateTime>(5, LastUsedDateOccurred);
            }

            var purchasesLoadEntityInfo = EntInfo.Parameters;
            if (purchasesLoadEntityInfo != null)
            {
                // Two-element shape: a card id followed by a load action. The card slot is cleared
                // once the action has been captured.
                if (purchasesLoadEntityInfo.Length == 2)
                {
                    if (purchasesLoadEntityInfo[0] is int && purchasesLoadEntityInfo[1] is PurchasesLoadActionParameter)
                    {
                        _purchasesLoadAction = (PurchasesLoadActionParameter)purchasesLoadEntityInfo[1];
                        purchasesLoadEntityInfo[0] = null;
                    }
                }

                // Longer parameter arrays may carry the load action at index 4 instead.
                if (purchasesLoadEntityInfo.Length >= 5)
                {
                    if (purchasesLoadEntityInfo[4] is PurchasesLoadActionParameter)
                    {
                        _purchasesLoadAction = (PurchasesLoadActionParameter)purchasesLoadEntityInfo[4];
                    }
                }
            }

            if (container.SelectedSupplier != null)
            {
                var uiSupplier = ConstructUIModel<ISupplier, UISupplier>(container.SelectedSupplier);
                SetupUIModel(uiSupplier);
                this._selectedCard = uiSupplier;

                // The supplier's assigned currency is injected only when the container supplies
                // one.
                if (container.SupplierAssingedCurrency != null)
                {
                    this._selectedCard.AssignedCurrency.InjectUICurrency(ConstructUIModel<ICurrency, UICurrency>(container.SupplierAssingedCurrency));
                }

                if (container.SelectedSupplier.BuyingDetails != null)
                {
                    this._selectedCard.BuyingDetails.PurchaseCommentId = container.SelectedSupplier.BuyingDetails.PurchaseCommentId;
                }
            }

            if (this.IsFreightLineRequired())
            {
                var pol = this.ObjectService.GetNewFreightLine();
                dataRecord.MakeFreightLine(pol);

                // Only recurring and converted records default the freight tax code here. For
                // other records, SetDefaultValuesForCard sets it from the chosen card.
                if (this.IsInRecurringMode || this._alreadyConverted)
                {
                    CheckAndDefaultFreightTaxCode(this.SelectedCard, dataRecord);
                }
            }

            // A converted quote takes the current exchange rate from the lookup cache. If the
            // currency is not cached, the record's existing rate is left as it is.
            if (_isConvertedFromQuote)
            {
                if (dataRecord.ForeignCurrencyId.HasValue)
                {
                    ICurrencyLookup currency;
                    if (Context.TryGetLookupObject<ICurrencyLookup>(dataRecord.ForeignCurrencyId.Value, out currency))
                    {
                        dataRecord.CurrencyExchangeRate = currency.ExchangeRate;
                    }
                }
            }

            // Only a plain new order starts with the last-used tax-inclusive setting. Recurring,
            // converted and inventory-item orders keep what the container gave them.
            if (!IsInRecurringMode && !_isConverted && EntityInfo_GetPurchaseRegisterLoadAction() != PurchaseRegisterLoadAction.CreateOrderFromInventoryItem)
            {
                dataRecord.IsTaxInclusive = this.LastUsedTaxInclusive;
            }

            dataRecord.IsConverted = _isConverted;

            // The account ids are read only the first time, so later new records keep the ids and
            // the bank/electronic choice already in use.
            if (_bankAccountID == 0)
            {
                _bankAccountID = container.BankAccountId;
                _electronicPaymentAccountID = container.ElectronicPaymentAccountId;

                _isBank = true;
                _isElectronicPayment = false;
            }

            dataRecord.IsBankAccount = _isBank;
            dataRecord.IsElectronicPayment = _isElectronicPayment;
        }

        /// <summary>
        /// Fills the freight tax code from the supplier only when it is still empty; an existing
        /// code is never overwritten.
        /// </summary>
        private static void CheckAndDefaultFreightTaxCode(UISupplier card, UIPurchaseOrderPayment dataRecord)
        {
            if (dataRecord.FreightTaxCode == null && card != null && card.BuyingDetails != null)
            {
                dataRecord.FreightTaxCode = card.BuyingDetails.FreightTaxCode;
            }
        }

        /// <summary>
        /// Template editing loads by id 0 with the template's ActionId. Any other edit loads the
        /// order whose id is EntInfo.Id. A missing order throws an Unknown UI exception.
        /// </summary>
        public override IPurchaseOrder GetDataObject()
        {
            IPurchaseOrderContainer container;
            if (this.IsInEditTemplateMode)
            {
                var pOTemplate = (IScheduleList)EntInfo.Parameters[1];
                container = Context.GetPurchaseOrderContainerById(0, this.IsInEditTemplateMode, pOTemplate.ActionId);
            }
            else
            {
                container = Context.GetPurchaseOrderContainerById((int)EntInfo.Id, false, 0);
            }

            if (container?.PurchaseOrder == null)
            {
                throw new HuxleyUIException(UIExceptionCode.Unknown);
            }

            return container.PurchaseOrder;
        }

        /// <summary>
        /// Runs after an existing order loads. When the context does not hold a purchase-order
        /// container, every step after the base call is skipped.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIPurchaseOrderPayment dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            var purchaseOrderContainer = Context.GetContainerObject() as IPurchaseOrderContainer;
            if (purchaseOrderContainer == null)
            {
                return;
            }

            // An existing order shows its own event id rather than the next free one.
            _lastEventIdRead = purchaseOrderContainer.PurchaseOrder.EventId;

            dataRecord.ReceiveItemEvent = purchaseOrderContainer.ReceiveItemEvent;

            if (purchaseOrderContainer.SelectedSupplier != null)
            {
                // Create a new UI Supplier object.. 
                var uiSupplier = ConstructUIModel<ISupplier, UISupplier>(purchaseOrderContainer.SelectedSupplier);
                SetupUIModel(uiSupplier);

                this._selectedCard = uiSupplier;
                if (purchaseOrderContainer.SupplierAssingedCurrency != null)
                {
                    this._selectedCard.AssignedCurrency.InjectUICurrency(ConstructUIModel<ICurrency, UICurrency>(purchaseOrderContainer.SupplierAssingedCurrency));
                }
            }

            if (this.IsFreightLineRequired())
            {
                CheckAndDefaultFreightTaxCode(this.SelectedCard, dataRecord);
            }

            // The supplier tax code applies only when the supplier is set to use it; otherwise it
            // is cleared.
            if (this.SelectedCard.BuyingDetails.UseSupplierTaxCode)
            {
                this.DataRecord.SupplierTaxCode = this.SelectedCard.BuyingDetails.TaxCode;
            }
            else
            {
                this.DataRecord.SupplierTaxCode = null;
            }

            // need to set this information so we know the original number of items on the po
            // before we add a row in extra row mode as this will break naming conventions of existing edit items
            foreach (var itemLine in dataRecord.Lines.OfType<UIPurchaseOrderItemLine>())
            {
                // PurchaseOrderUnitCount keeps each line's loaded quantity and is sent to the
                // container on save through PreparePurchaseOrderItemLineContainer.
                itemLine.PurchaseOrderUnitCount = itemLine.UnitCount;
            }

            // The loaded balance is kept as OriginalBalanceDue before any edits change BalanceDue.
            OriginalBalanceDue = dataRecord.BalanceDue;
            DataRecord.IsInEditTemplateMode = this.IsInEditTemplateMode;
            SetSavedInfo(dataRecord.BusinessObject);

            ResetDefaultAccountsInLines();
        }

        /// <summary>
        /// Fills the container before a save, and only on the order form. The reset parameters are
        /// recomputed here because the container may reset itself after saving.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (Context.FormType != EnterPurchasesFormType.Order)
            {
                return;
            }
            var purchaseOrderContainer = container as IPurchaseOrderContainer;

            if (purchaseOrderContainer == null)
            {
                return;
            }

            var cardId = EntityInfo_GetCardId();
            var action = EntityInfo_GetPurchaseRegisterLoadAction();

            var resetParameter = GetResetParameters(cardId, action);

            purchaseOrderContainer.ResetParameters = resetParameter;

            // Renumbers the business-object lines from zero in their current order; for example,
            // three lines become 0, 1 and 2, whatever numbers they had before reordering.
            if (this.DataRecord.Lines.Count > 0)
            {
                var lineNumber = 0;
                foreach (var line in DataRecord.BusinessObject.Lines)
                {
                    line.LineNumber = lineNumber++;
                }
            }

            //* container set-up
            purchaseOrderContainer.IsPurchaseOrderPayment = this.DataRecord != null;
            purchaseOrderContainer.IsInEditTemplateMode = this.IsInEditTemplateMode;
            purchaseOrderContainer.PurchaseOrder = this.DataRecord.BusinessObject;
            purchaseOrderContainer.IsBankAccount = this.DataRecord.IsBankAccount;
            purchaseOrderContainer.BankAccountId = _bankAccountID;
            purchaseOrderContainer.ElectronicPaymentAccountId = _electronicPaymentAccountID;
            purchaseOrderContainer.ComplianceRegion = this.ComplianceRegion;
            purchaseOrderContainer.SpendMoney_AutoStatementText = Languages.SpendMoney_AutoStatementText;
            purchaseOrderContainer.SelectedSupplier = this.SelectedCard != null ? this.SelectedCard.BusinessObject : null;
            purchaseOrderContainer.PaidToday = this.DataRecord.PaidToday;
            purchaseOrderContainer.PaidTodayForeign = this.DataRecord.PaidTodayForeign;
            purchaseOrderContainer.PurchaseOrderItemLines = this.PreparePurchaseOrderItemLineContainer(this.DataRecord);
            purchaseOrderContainer.ActionId = _actionId;

            // The record's local validation results are added to the caller's list.
            IUIValidatableLocal uiValidatableLocal = this.DataRecord;
            if (uiValidatableLocal != null)
            {
                results.AddRange(uiValidatableLocal.ValidationResultsLocal());
            }

            // The container is reset after the save only for an ordinary entry: not a reversal,
            // not a mode that must exit on save, and not close-on-record.
            Context.SaveWithReset = this.InReversalMode == false && this.MustExitOnSave == false && CloseOnRecord == false;
        }

        /// <summary>
        /// Defaults the header from the chosen supplier. For example, an order for Customer A with
        /// supplier B gets the memo "Purchase for Customer A; B", and one without a sales customer
        /// gets "Purchase; B".
        /// </summary>
        public override void SetDefaultValuesForCard()
        {
            if (DataRecord.Card != null)
            {
                // Default the memo with the purchase, the original sales customer if any, and the supplier
                string memoFormat = "Purchase";
                if (this._originalSalesCustomer != null)
                {
                    var uiCustomer = ConstructUIModel<ICustomer, UICustomer>(this._originalSalesCustomer);
                    if (uiCustomer != null)
                    {
                        memoFormat += " for " + uiCustomer.CardName;
                    }
                }
                memoFormat += "; " + DataRecord.Card.CardName;
                DataRecord.DefaultMemo = memoFormat;

                DataRecord.SupplierTaxCode = this.SelectedCard.BuyingDetails.UseSupplierTaxCode ? this.SelectedCard.BuyingDetails.TaxCode : null;
                if (IsFreightLineRequired())
                {
                    DataRecord.FreightTaxCode = this.SelectedCard.BuyingDetails.FreightTaxCode;
                }
                // The supplier's purchase comment wins; without one, the last comment used is
                // kept.
                DataRecord.Comment = this.SelectedCard.BuyingDetails.PurchaseComment != null ? this.SelectedCard.BuyingDetails.PurchaseComment.Description : this.LastUsedComment;
                DataRecord.DeliveryStatus = this.SelectedCard.BuyingDetails.PurchaseDelivery;
                DataRecord.ShippingMethod = this.SelectedCard.BuyingDetails.ShippingMethod;
                DataRecord.CreditTerms.PaymentType = this.SelectedCard.BuyingDetails.CreditTerms.PaymentType;
                DataRecord.CreditTerms.NumberOfDaysForBalanceDue = this.SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue;
                DataRecord.CreditTerms.NumberOfDaysForDiscount = this.SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForDiscount;
                DataRecord.CreditTerms.ChargeForLatePayment = this.SelectedCard.BuyingDetails.CreditTerms.ChargeForLatePayment;
                DataRecord.CreditTerms.DiscountForEarlyPayment = this.SelectedCard.BuyingDetails.CreditTerms.DiscountForEarlyPayment;
                // Each credit-term field is copied above, and then the supplier's CreditTerms
                // object is assigned to the record as a whole.
                DataRecord.CreditTerms = this.SelectedCard.BuyingDetails.CreditTerms; // assigned again just to ensure that card is set
                DataRecord.SetCardForAddress(DataRecord.Card, true);
            }
        }

        /// <summary>
        /// Puts the company address on the record.
        /// </summary>
        public void SetDefaultAddress()
        {
            this.DataRecord.SetAddress(this.CompanyAddress);
        }

        /// <summary>
        /// Returns 0 until a record is loaded.
        /// </summary>
        protected override Int32 GetLineCount()
        {
            if (IsDataRecordLoaded)
            {
                return this.DataRecord.Lines.Count();
            }
            return 0;
        }

        /// <summary>
        /// Counts units still to receive, only in the Item layout. For example, lines ordering 5
        /// with 2 received and 3 with 3 received give 3 + 0 = 3; other layouts give 0.
        /// </summary>
        protected override decimal ItemsToReceive()
        {
            if (this.DataRecord.EnterPurchasesLayoutType == LayoutType.Item)
            {
                decimal totalQuantityToReceive = decimal.Zero;

                Int32 lineCount = this.DataRecord.Lines.Count;
                UIPurchaseOrderItemLine line;
                for (int i = 0; i < lineCount; i++)
                {
                    line = this.DataRecord.Lines[i] as UIPurchaseOrderItemLine;

                    if (line != null)
                        totalQuantityToReceive += (line.UnitCount - line.UnitReceived);
                }

                return totalQuantityToReceive;
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Passes the deleted record id to each item line so each can clear a location that refers
        /// to it.
        /// </summary>
        public override void ResetItemLineLocation(int deletedRecordId)
        {
            if (this.DataRecord.Lines.Count > 0)
            {
                this.DataRecord.Lines.OfType<UIPurchaseOrderItemLine>().ForEach((l) => l.ResetItemLineLocation(deletedRecordId));
            }
        }

        /// <summary>
        /// Records the requested layout even when no record exists, so GetSessionLayout returns it
        /// later. Changing the layout empties the line list and rebuilds lines and the freight line
        /// for the new layout.
        /// </summary>
        public override void SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            _layoutToSet = layoutType;

            if (DataRecord != null)
            {
                if (this.DataRecord.EnterPurchasesLayoutType != layoutType)
                {
                    // Moving into or out of Misc changes the event numbering series, so a new
                    // order must re-read its next event id.
                    if ((this.DataRecord.EnterPurchasesLayoutType == LayoutType.Misc && layoutType != LayoutType.Misc) ||
                        (this.DataRecord.EnterPurchasesLayoutType != LayoutType.Misc && layoutType == LayoutType.Misc))
                    {
                        _overrideRegenNextEventId = true;
                    }

                    if (EntInfo.Mode == EditMode.New && _overrideRegenNextEventId)
                    {
                        _lastEventIdRead = layoutType == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;
                    }

                    _overrideRegenNextEventId = false;

                    var records = new List<IUIEnterPurchasesLineBase>();

                    var origLayoutType = this.DataRecord.EnterPurchasesLayoutType;
                    Int32 lineCount = this.DataRecord.Lines.Count;
                    // Removes lines one at a time from the front, keeping them in their original
                    // order in records.
                    for (int i = 0; i < lineCount; i++)
                    {
                        records.Add(this.DataRecord.Lines.FirstOrDefault());
                        this.DataRecord.Lines.RemoveAt(0);
                    }
                    this.DataRecord.EnterPurchasesLayoutType = layoutType;
                    // Lines are copied only between the non-Item layouts. For example, Service to
                    // Professional clones every line, while any switch to or from Item leaves the
                    // record without lines.
                    if (copyLines && origLayoutType != LayoutType.Item && layoutType != LayoutType.Item)
                    {
                        foreach (IUIEnterPurchasesLineBase oldLine in records)
                        {
                            CloneEnterPurchaseDataRecordLineItem(AddNewLine(oldLine.LineType), oldLine);
                        }
                    }
                    // A freight line is recreated with the supplier's freight tax code when the
                    // new layout needs one; otherwise it is removed.
                    if (IsFreightLineRequired())
                    {
                        DataRecord.MakeFreightLine(null);
                        CheckAndDefaultFreightTaxCode(this.SelectedCard, DataRecord);
                    }
                    else
                    {
                        this.DataRecord.RemoveFreightLine();
                    }
                }
                else
                {
                    // When the layout stays the same but the purchase type changed on a new order,
                    // the next event id is re-read for the current layout.
                    if (EntInfo.Mode == EditMode.New && PurchaseTypeChanged)
                    {
                        _lastEventIdRead = layoutType == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;
                        PurchaseTypeChanged = false;
                    }
                }
            }
        }

        public override decimal GetPurchaseAmount()
        {
            return this.DataRecord.Amount.Value;
        }

        public override decimal GetPurchaseBalanceDue()
        {
            return this.DataRecord.BalanceDue;
        }

        public override decimal GetPurchaseTaxTotal()
        {
            return this.DataRecord.TaxTotal;
        }

        public override IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return this.DataRecord.FirstValidationResults();
        }

        /// <summary>
        /// Wraps the header line from the object service in a UI model.
        /// </summary>
        private UIPurchaseOrderHeaderLine GetNewHeaderLine()
        {
            var poLine = this.ObjectService.GetNewHeaderLine();
            return this.ConstructUIModel<IPurchaseOrderHeaderLine, UIPurchaseOrderHeaderLine>(poLine);
        }

        /// <summary>
        /// New subtotal lines are labelled "Subtotal" by default.
        /// </summary>
        private UIPurchaseOrderSubTotalLine GetNewSubTotalLine()
        {
            var poLine = this.ObjectService.GetNewSubTotalLine();
            var uiPOLine = this.ConstructUIModel<IPurchaseOrderSubTotalLine, UIPurchaseOrderSubTotalLine>(poLine);
            uiPOLine.DefaultDescription = "Subtotal";

            return uiPOLine;
        }

        private UIPurchaseOrderItemLine GetNewItemLine()
        {
            var poItemLine = this.ObjectService.GetNewItemLine();
            return this.ConstructUIModel<IPurchaseOrderItemLine, UIPurchaseOrderItemLine>(poItemLine);
        }

        /// <summary>
        /// Item is not a valid input: callers create item lines through GetNewItemLine, and every
        /// other unmatched layout throws ArgumentException.
        /// </summary>
        private UIPurchaseOrderLineBase GetNewLine(LayoutType type)
        {
            if (type == LayoutType.Misc)
            {
                return this.ConstructUIModel<IPurchaseOrderFinancialLine, UIPurchaseOrderLine>(this.ObjectService.GetNewMiscellaneousLine());
            }
            else if (type == LayoutType.Professional)
            {
                return this.ConstructUIModel<IPurchaseOrderFinancialLine, UIPurchaseOrderLine>(this.ObjectService.GetNewProfessionalLine());
            }
            else if (type == LayoutType.Service)
            {
                return this.ConstructUIModel<IPurchaseOrderFinancialLine, UIPurchaseOrderLine>(this.ObjectService.GetNewLine());
            }
            throw new ArgumentException("Invalid Purchase Layout type");
        }

        /// <summary>
        /// The layout check here reads Lines.LayoutType, while AddNewLine reads
        /// EnterPurchasesLayoutType.
        /// </summary>
        public override void AddLine(object currentRow)
        {
            UIPurchaseOrderLineBase poLine = null;

            if (this.DataRecord.Lines.LayoutType == LayoutType.Item)
            {
                poLine = GetNewItemLine();
            }
            else
            {
                poLine = GetNewLine(this.DataRecord.EnterPurchasesLayoutType);
            }

            // The current row is found by business-object reference, and the new line is inserted
            // before it. If no line matches, the index stays 0 and the line goes first; a
            // currentRow that is not a line appends at the end.
            if (currentRow is UIPurchaseOrderLineBase)
            {
                var currentRecord = (UIPurchaseOrderLineBase)currentRow;
                var currentRecordIndex = 0;
                for (int index = 0; index < this.DataRecord.Lines.Count; index++)
                {
                    if (this.DataRecord.Lines[index].BusinessObject == currentRecord.BusinessObject)
                    {
                        currentRecordIndex = index;
                        break;
                    }
                }
                this.DataRecord.Lines.Insert(currentRecordIndex, poLine);
                return;
            }

            this.DataRecord.Lines.Add(poLine);
        }

        /// <summary>
        /// Same placement rule as AddLine: the header line goes before the matching row, first if
        /// none matches, or at the end when no row is given.
        /// </summary>
        public override void AddHeaderLine(object currentRow)
        {
            var poLine = GetNewHeaderLine();
            if (currentRow is UIPurchaseOrderLineBase)
            {
                var currentRecord = (UIPurchaseOrderLineBase)currentRow;
                var currentRecordIndex = 0;
                for (int index = 0; index < this.DataRecord.Lines.Count; index++)
                {
                    if (this.DataRecord.Lines[index].BusinessObject == currentRecord.BusinessObject)
                    {
                        currentRecordIndex = index;
                        break;
                    }
                }
                this.DataRecord.Lines.Insert(currentRecordIndex, poLine);
                return;
            }
            this.DataRecord.Lines.Add(poLine);
        }

        /// <summary>
        /// Same placement rule as AddLine, applied to a new subtotal line.
        /// </summary>
        public override void AddSubTotalLine(object currentRow)
        {
            var poLine = GetNewSubTotalLine();
            if (currentRow is UIPurchaseOrderLineBase)
            {
                var currentRecord = (UIPurchaseOrderLineBase)currentRow;
                var currentRecordIndex = 0;
                for (int index = 0; index < this.DataRecord.Lines.Count; index++)
                {
                    if (this.DataRecord.Lines[index].BusinessObject == currentRecord.BusinessObject)
                    {
                        currentRecordIndex = index;
                        break;
                    }
                }
                this.DataRecord.Lines.Insert(currentRecordIndex, poLine);
                return;
            }
            this.DataRecord.Lines.Add(poLine);
        }

        /// <summary>
        /// Always appends at the end. Line types other than Header, SubTotal and Transaction return
        /// null and add nothing.
        /// </summary>
        public override IUIEnterPurchasesLineBase AddNewLine(EnterPurchasesLineTypes lineType)
        {
            IUIEnterPurchasesLineBase poLine = null;
            if (lineType == EnterPurchasesLineTypes.Header)
            {
                poLine = GetNewHeaderLine();
            }

            if (lineType == EnterPurchasesLineTypes.SubTotal)
            {
                poLine = GetNewSubTotalLine();
            }

            if (lineType == EnterPurchasesLineTypes.Transaction)
            {
                if (this.DataRecord.EnterPurchasesLayoutType == LayoutType.Item)
                {
                    poLine = GetNewItemLine();
                }
                else
                {
                    poLine = GetNewLine(this.DataRecord.EnterPurchasesLayoutType);
                }
            }

            if (poLine != null)
            {
                this.DataRecord.Lines.Add(poLine as UIPurchaseOrderLineBase);
            }

            return poLine;
        }

        /// <summary>
        /// A template without a real date gets today's client date.
        /// </summary>
        public override void LoadTemplateAsNewPurchase()
        {
            base.LoadTemplateAsNewPurchase();
            if (this.DataRecord.DateOccurred <= DateTime.MinValue)
            {
                this.DataRecord.DateOccurred = DateUtility.NowForClient();
            }
        }

        /// <summary>
        /// True only when the order has a back-ordered event id and is partially filled.
        /// </summary>
        public override bool HasBackOrderLink
        {
            get
            {
                var order = DataRecord.BusinessObject;
                return order.BackOrderedEventId.HasValue && order.Status == PurchaseOrderStatus.Partial;
            }
        }

        /// <summary>
        /// When something is paid today, the recap also gets a pay-bill event built without an
        /// event id or memo; otherwise the base parameters are used.
        /// </summary>
        public override object[] GetRecapParameters(string screenCaption)
        {
            if (DataRecord.PaidToday != decimal.Zero)
            {
                return new object[] { GetDataRecord(), screenCaption, CreatePayBillEvent(DataRecord.BusinessObject, DataRecord.PaidToday, "", false) };
            }
            return base.GetRecapParameters(screenCaption);
        }

        /// <summary>
        /// Returns null when nothing is paid today. The default memo is the card name plus the
        /// event id, or the displayed next id for an unsaved order; the supplier's own memo
        /// replaces it when set.
        /// </summary>
        public override object[] GetConfirmChequeParameters()
        {
            if (DataRecord.PaidToday == decimal.Zero)
            {
                return null;
            }
            string memo = DataRecord.Card.CardName + " for " + (string.IsNullOrEmpty(DataRecord.BusinessObject.EventId) ? EventIdRead : DataRecord.BusinessObject.EventId);
            if (!string.IsNullOrEmpty(SelectedCard.BuyingDetails.Memo))
            {
                memo = SelectedCard.BuyingDetails.Memo;
            }
            return new object[] { DataRecord.Card, CreatePayBillEvent(DataRecord.BusinessObject, DataRecord.PaidToday, memo, true) };
        }

        /// <summary>
        /// Builds a pay-bill event with one order line for the given amount, and returns null for
        /// zero. The purchase default account setting must exist, because First throws when there
        /// is none.
        /// </summary>
        private IPayBillEvent CreatePayBillEvent(IPurchaseOrder purchaseOrder, decimal amount, string memo, bool seteventid)
        {
            if (amount == decimal.Zero)
            {
                return null;
            }
            var payBillEvent = this.PayBillEventService.GetNewItem();
            var payBillOrderLine = this.PayBillEventService.GetNewOrderLine();
            var purchaseDefaultAccount = ((IUIContext)Context).DefaultAccounts.Where(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.PurchaseAccount).First();

            payBillEvent.EventId = null;
            payBillEvent.DateOccurred = purchaseOrder.DateOccurred;
            // The paying account follows the bank/electronic choice captured in
            // OnAfterDataRecordCreated.
            if (DataRecord.IsBankAccount)
            {
                payBillEvent.AccountId = _bankAccountID;
            }
            else
            {
                payBillEvent.AccountId = _electronicPaymentAccountID;
            }
            // An event id is drawn from the paying account's sequence only when asked; otherwise
            // it stays null.
            if (seteventid)
            {
                payBillEvent.EventId = this.PayBillEventService.GetNextEventId(payBillEvent.AccountId.Value);
            }
            payBillEvent.CardId = purchaseOrder.CardId;
            var currentCard = this.GetCardByID(purchaseOrder.CardId);
            payBillEvent.Address = currentCard.GetCardFullAddressByIndex(1);
            payBillEvent.Memo = memo;

            payBillOrderLine.PurchaseOrderId = purchaseOrder.Id;
            payBillOrderLine.Amount.Value = amount;
            // An order line gets account -1 when the default purchase account setting has no
            // account id.
            payBillOrderLine.AccountId = purchaseDefaultAccount.AccountId != null ? purchaseDefaultAccount.AccountId.GetValueOrDefault() : -1;
            payBillEvent.Lines.Add(payBillOrderLine);

            return payBillEvent;
        }

        /// <summary>
        /// Snapshots each item line's quantities, amounts and tax code for the container. A line
        /// with no item counts as not inventoried, and a null tax code stays null.
        /// </summary>
        private List<PurchaseOrderItemLineContainer> PreparePurchaseOrderItemLineContainer(UIPurchaseOrder purchaseOrder)
        {
            var purchaseOrderItemLineList = new List<PurchaseOrderItemLineContainer>();

            // convert into list so that removing an item inside loop won't cause an exception
            foreach (var lineUI in purchaseOrder.Lines.OfType<UIPurchaseOrderItemLine>().ToList())
            {
                purchaseOrderItemLineList.Add(new PurchaseOrderItemLineContainer
                {
                    LineNumber = lineUI.LineNumber,
                    Quantity = lineUI.Quantity,
                    UnitAmount = lineUI.UnitAmount,
                    UnitAmountForeign = lineUI.UnitAmountForeign,
                    IsInventory = lineUI.Item != null && lineUI.Item.IsInventoried,
                    UnitReceived = lineUI.UnitReceived,
                    PurchaseOrderUnitCount = lineUI.PurchaseOrderUnitCount,
                    IsTaxExclusive = lineUI.IsTaxExclusive,
                    Amount = lineUI.Amount,
                    AmountForeign = lineUI.AmountForeign,
                    TaxCode = lineUI.TaxCode == null ? null : lineUI.TaxCode.BusinessObject
                });
            }

            return purchaseOrderItemLineList;
        }

        /// <summary>
        /// Creates the pay-bill service on first use and reuses it afterwards.
        /// </summary>
        private IPayBillEventService PayBillEventService
        {
            get
            {
                if (_payBillEventService == null)
                {
                    _payBillEventService = Context.CreateService<IPayBillEventService>(false);
                }
                return _payBillEventService;
            }
        }

        /// <summary>
        /// Creates a new receive-item service on every access; nothing is cached.
        /// </summary>
        private IIntReceiveItemEventService ReceiveItemEventService
        {
            get
            {
                return Context.CreateService<IIntReceiveItemEventService>(false);
            }
        }

        /// <summary>
        /// Once the order has a receive-item event (a nonzero receive-item id), results with that
        /// secondary code no longer block the save.
        /// </summary>
        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            var results = base.SaveChangesPreValidateObjectsToSave(uiObjects);
            var purchaseFa = uiObjects.OfType<UIPurchaseOrderPayment>().FirstOrDefault();

            if (purchaseFa != null && ReceiveItemEventService.GetReceiveItemIdByOrderId(purchaseFa.Id) != 0)
            {
                results = results.Where(x => (int)x.SecondaryCode != InvalidInventoryAssetAccountCode);
            }

            return results;
        }

        /// <summary>
        /// Publishes the recorded event before the base handling runs, then stores the last-used
        /// values and clears the customer and supplier cache. Only new entries are reset for the
        /// next purchase.
        /// </summary>
        protected override void SaveChangesOnAfterSaveSuccess()
        {
            var eventPublisher = new EnterPurchasesRecordedPublishEvent(DataRecord.Id, DataRecord.Card.Id);

            this.Publish(eventPublisher);

            base.SaveChangesOnAfterSaveSuccess();

            LastUsedTaxInclusive = this.DataRecord.IsTaxInclusive;
            if (_setLastUsedParameters)
            {
                LastUsedComment = this.DataRecord.Comment;
            }
            Context.ClearCache(SetType.CustomerAndSupplier);
            if (this.EntInfo.Mode == EditMode.New)
            {
                if (_setLastUsedParameters)
                {
                    LastUsedDateOccurred = this.DataRecord.DateOccurred.Date;
                }

                ResetPurchaseEntry();
            }
        }

        /// <summary>
        /// Applies the document action to this single purchase id.
        /// </summary>
        public override void SetDocumentAction(DocumentAction documentAction, int purchaseId)
        {
            ObjectService.UpdateDocumentAction(new[] { purchaseId }, documentAction);
        }
        public override FormPurchaseStatus FormPurchaseStatus => FormPurchaseStatus.PurchaseOrder;

        /// <summary>
        /// False when the company does not use the hybrid layout or no record exists. Otherwise the
        /// result is true when the record has both item lines and non-item lines; it is computed
        /// once and cached.
        /// </summary>
        public override bool IsHybridLayout
        {
            get
            {
                if (!Context.CompanyPreferences.UseHybridLayout)
                {
                    return false;
                }
                IUIEnterPurchases enterPurchaseDataRecord = DataRecord;
                if (enterPurchaseDataRecord == null)
                {
                    return false;
                }

                if (_isHybridLayout == null)
                {
                    var lines = enterPurchaseDataRecord.GetLines();
                    _isHybridLayout = lines.Any((x) => x is UIPurchaseOrderItemLine) && lines.Any((x) => x is UIPurchaseOrderLine);
                }

                return _isHybridLayout.Value;
            }
        }

        /// <summary>
        /// Reads the next id on first access, Misc or regular according to the current layout.
        /// Later reads return the cached value until something else sets it.
        /// </summary>
        public override string EventIdRead
        {
            get
            {
                if (_lastEventIdRead == null)
                {
                    _lastEventIdRead = GetCurrentLayoutType() == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;
                }

                return _lastEventIdRead;
            }
        }

        public bool SetLastUsedParameters
        {
            get
            {
                return _setLastUsedParameters;
            }

            set
            {
                _setLastUsedParameters = value;
            }
        }

        /// <summary>
        /// Determines whether any item line is for a non-inventoried item.
        /// </summary>
        /// <returns></returns>
        public bool HasNonInventoriedItem()
        {
            return DataRecord.Lines.OfType<UIPurchaseOrderItemLine>().Any(l => !l.Item.IsInventoried);
        }

        /// <summary>
        /// Requires company-level taxable payments reporting. The supplier comes from the
        /// container, falling back to the record's card entity, and any missing buying details give
        /// false.
        /// </summary>
        public override bool IsTaxReportable
        {
            get
            {
                if (!(CompanyPreferences.TaxablePaymentsReporting ?? false))
                {
                    return false;
                }

                var supplier = Container.SelectedSupplier;
                if (supplier?.BuyingDetails == null)
                {
                    if (DataRecord.CardEntity == null)
                    {
                        return false;
                    }

                    supplier = DataRecord.CardEntity.BusinessObject as ISupplier;
                    if (supplier?.BuyingDetails == null)
                    {
                        return false;
                    }
                }

                return supplier.BuyingDetails.TaxablePaymentsReporting ?? false;
            }
        }

        /// <summary>
        /// The option is shown whenever the company reports taxable payments, whatever the
        /// supplier.
        /// </summary>
        public override bool ShouldShowTaxReportable => CompanyPreferences.TaxablePaymentsReporting ?? false;

        /// <summary>
        /// Enabled only when a card is chosen and that card is a supplier.
        /// </summary>
        public override bool IsTaxReportableEnabled => DataRecord.Card != null && (CardType)DataRecord.Card.Type == CardType.Supplier;
    }
}
