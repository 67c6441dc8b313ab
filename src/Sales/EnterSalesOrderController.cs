/*
 * Drives the sales-order entry screen: it builds new or loaded sale orders from a sale-order
 * container, turns them into UI records, and pushes the edited record back into the container for
 * saving. New orders come from GetNewItem, which chooses reset parameters from the entry
 * parameters (recurring, converted quote or plain new order). Existing orders come from
 * GetDataObject, which loads by id or by template. The OnAfterDataRecordCreated and
 * OnAfterDataRecordLoaded hooks then fill card, payment, deposit-account, freight and activity
 * details. Deposit-account ids, the converted flag and the event id read are kept in fields that
 * persist across the records of one controller.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
    using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.Lines;
    using VALNEVIK.Huxley.API.Entities.TimeBilling;
    using VALNEVIK.Huxley.API.Entities.TimeBilling.SlipJournalisation;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Resources;
    using VALNEVIK.Huxley.API.Services.Accounting;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.API.ValueObjects;
    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.API.Resources;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Framework.Utilities;
    using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
    using VALNEVIK.Huxley.UI.Model.Facades.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Cards;
    using VALNEVIK.Huxley.UI.Model.Facades.Events;
    using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
    using VALNEVIK.Huxley.UI.Model.Interfaces;
    using VALNEVIK.Huxley.UI.Utilities;
    using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
    using VALNEVIK.Huxley.Utilities;
    using Resources;
    using VALNEVIK.Huxley.API.ValueObjects.Messaging;
    using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

    public class EnterSalesOrderController : EnterSalesControllerBase<IIntSaleOrderService, ISaleOrder, UISaleOrderPaymentList, UISaleOrderPayment, ISaleOrderTemplateService, ISaleOrderTemplate>
    {
        /// <summary>
        /// Set once a quote has been converted into an order; after that,
        /// EntityInfo_GetSaleRegisterLoadAction reports NoAction so later new records on this
        /// controller do not convert the quote again.
        /// </summary>
        private bool _alreadyConverted;
        /// <summary>
        /// The default deposit accounts are read from the container on the first new record (a
        /// loaded order caches only their ids). They are then reused for every later record on
        /// this controller, including the choice between bank and undeposited funds.
        /// </summary>
        private int _bankAccountId;
        /// <summary>
        /// Holds the undeposited-funds account id alongside _bankAccountId.
        /// CreateReceivePaymentEvent picks one of the two by the record's IsBankAccount flag.
        /// </summary>
        private int _undepositedFundsAccountId;
        /// <summary>
        /// An empty name marks the defaults as not yet read; OnAfterDataRecordCreated tests this
        /// field to decide whether to fill all six deposit fields.
        /// </summary>
        private string _bankAccountName = "";
        private string _undepositedFundsName = "";
        /// <summary>
        /// These two flags are set as a pair and are exact opposites once filled:
        /// CompanyPreferences.GroupUndepositedFunds selects undeposited, otherwise bank.
        /// </summary>
        private bool _isBank = false;
        private bool _isUndeposited = false;

        private IOnlinePaymentViewController _onlinePaymentHelper;

        private IReceivePaymentEventService _receivePaymentEventService;

        /// <summary>
        /// Caches the hybrid-layout answer on the first read of IsHybridLayout, so the line scan
        /// runs only once.
        /// </summary>
        private bool? _isHybridLayout;
        /// <summary>
        /// Holds the event id shown for the current record: the container's next id for new
        /// records, the record's own EventId for loaded ones.
        /// </summary>
        private string _lastEventIdRead;

        public EnterSalesOrderController()
            : this(new MessageBoxAlert())
        {
        }

        public EnterSalesOrderController(IMessageBoxAlert messageBoxAlert) : base(messageBoxAlert)
        {
        }

        protected override Guid? DataRecordUID
        {
            get { return DataRecord?.Source?.UID; }
        }

        protected override Guid? DataRecordLifecycleUID
        {
            get { return DataRecord?.Source?.LifecycleUID; }
        }

        /// <summary>
        /// Reads the template settings from the entry parameters. Index 1 must be an order-type
        /// IScheduleList and index 2 a SaleOrderActionParameter, so at least three parameters are
        /// needed. Both supported actions set MustExitOnSave, which also keeps SaveWithReset false
        /// in SetContainerWithObjectsToProcess.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // These flags are cleared before the parameters are examined, so a controller started
            // without template parameters stays in plain entry mode.
            LoadRecurringOnGetNewItem = false;
            RecurringSource = null;
            IsInEditTemplateMode = false;
            TemplateOfEditTemplateSource = null;
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() >= 3)
            {
                var templateSource = EntInfo.Parameters[1] as IScheduleList;
                var action = EntInfo.Parameters[2] as SaleOrderActionParameter?;
                if (templateSource != null && action != null && templateSource.TemplateType == Presentation.API.PresentationEntities.TemplateType.Order)
                {
                    switch (action.Value)
                    {
                        // Recurring mode makes GetNewItem build its reset parameters from
                        // RecurringSource.ActionId instead of from a quote or a blank order.
                        case SaleOrderActionParameter.EditRecurringOrderUsingTemplateSettings:
                            RecurringSource = templateSource;
                            IsInRecurringMode = true;
                            LoadRecurringOnGetNewItem = true;
                            MustExitOnSave = true;
                            break;
                        case SaleOrderActionParameter.EditTemplate:
                            EditTemplateSource = templateSource;
                            IsInEditTemplateMode = true;
                            MustExitOnSave = true;
                            break;
                    }
                }
            }
        }

        public override void CopyEventToTemplate(ISaleOrder evt, ISaleOrderTemplate template)
        {
            TemplateService.CopyEventToTemplate(evt, template);
        }

        /// <summary>
        /// The template service builds the order. On a single-location company, each item line
        /// whose item is found in the lookups then gets the default location if the item is
        /// inventoried, or no location if it is not. Lines whose item is not found keep their
        /// location as stored.
        /// </summary>
        public override ISaleOrder CreateEventFromTemplate(ISaleOrderTemplate template)
        {
            var order = TemplateService.CreateEventFromTemplate(template);

            if (!IsMultiLocation)
            {
                foreach (var itemLine in order.Lines.OfType<ISaleOrderItemLine>())
                {
                    IItemLookup item = null;
                    //find out if the line item is an inventory line
                    if (Context.TryGetLookupObject(itemLine.ItemId.GetValueOrDefault(), out item))
                    {
                        //Lines in templates are stored without a location id.
                        //If we are not in a multilocation environment, we must hack the line so it adds the default location for the upcoming step.
                        if (item.IsInventoried)
                        {
                            itemLine.LocationId = Context.GetDefaultLocationId();
                        }
                        else
                        {
                            itemLine.LocationId = null;
                        }
                    }
                }
            }

            return order;
        }

        /// <summary>
        /// Returns true only for the Lagos product code. There the container's cached
        /// IsMultiLocationExists value is used when present; otherwise the location service is
        /// asked. Every other product reports false.
        /// </summary>
        private bool IsMultiLocation
        {
            get //Profile and container must have been loaded already
            {
                //Only check in Lagos mode
                if ((Context.ProductProfile.ProductCode == ProductCode.Lagos))
                {
                    var orderContainer = this.GetContainerObject<ISaleOrderContainer>();
                    if (orderContainer != null && orderContainer.IsMultiLocationExists.HasValue)
                    {
                        return orderContainer.IsMultiLocationExists.Value;
                    }

                    return Context.CreateService<IPresentationLocationService>().IsMultiLocation();
                }

                return false;
            }
        }

        /// <summary>
        /// Keeps the current business object as LastSalesSaved.
        /// </summary>
        public override void StoreUIDataInput()
        {
            LastSalesSaved = GetDataRecord().BusinessObject;
        }

        public override ISaleOrderTemplate CreateTemplateFromEvent(ISaleOrder evt)
        {
            return TemplateService.CreateTemplateFromEvent(evt);
        }

        public override IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleOrder evt)
        {
            return TemplateService.ValidateTemplateFromEvent(evt);
        }

        public override LayoutType GetCurrentLayoutType()
        {
            if (DataRecord != null)
                return DataRecord.EnterSalesLayoutType;
            return base.GetCurrentLayoutType();
        }

        public override IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            if (DataRecord != null)
                return DataRecord.BusinessObject.Properties;
            return base.GetCurrentProperties();
        }

        /// <summary>
        /// Takes the card id from parameter 0 when parameter 1 is typed as
        /// SalesLoadActionParameter. Otherwise it falls back to Context.SavedCardId, where 0 means
        /// none and gives null.
        /// </summary>
        protected int? EntityInfo_GetCardId()
        {
            if (EntInfo.GetParameterType(1) == typeof(SalesLoadActionParameter))
            {
                return EntInfo.GetParameter<int>(0);
            }
            else
            {
                if (Context.SavedCardId != 0)
                {
                    return Context.SavedCardId;
                }
            }

            return null;
        }

        /// <summary>
        /// The load action sits at parameter index 3 and is read only when parameter 0 is typed as
        /// EnterSalesFormType; in every other case, or once the quote has been converted, the
        /// result is NoAction.
        /// </summary>
        private SaleRegisterLoadAction EntityInfo_GetSaleRegisterLoadAction()
        {
            if (_alreadyConverted)
                return SaleRegisterLoadAction.NoAction;

            if (EntInfo.GetParameterType(0) != typeof(EnterSalesFormType))
                return SaleRegisterLoadAction.NoAction;

            return EntInfo.GetParameter<SaleRegisterLoadAction>(3);
        }

        /// <summary>
        /// All three branches fill the same fields. They differ only in SaleId, SaleQuote and
        /// ActionId, which select a recurring source, a quote to convert, or neither. Recurring
        /// mode is checked first, so it wins over a ConvertQuoteToOrder action.
        /// </summary>
        private ISaleOrderResetParameters GetResetParameters(SaleRegisterLoadAction action)
        {
            ISaleOrderResetParameters parameters = new SaleOrderResetParameters();

            //Recurring Loaded
            if (LoadRecurringOnGetNewItem)
            {
                parameters.CardId = EntityInfo_GetCardId();
                parameters.SaleId = null;
                parameters.SaleQuote = null;
                // A missing RecurringSource gives action id 0 rather than null.
                parameters.ActionId = RecurringSource == null ? 0 : RecurringSource.ActionId;
                parameters.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.SessionLastPaymentMethod, 0);
                parameters.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.NewSalePaymentType, 0);
                parameters.SessionLayout = SessionStore.Get<LayoutType>(StoreKeys.LayoutType, LayoutType.Service);
            }
            else if (action == SaleRegisterLoadAction.ConvertQuoteToOrder)
            {
                parameters.CardId = EntityInfo_GetCardId();
                // For a conversion, the quote's sale id is parameter 1 and the quote business
                // object is parameter 4.
                parameters.SaleId = EntInfo.GetParameter<int>(1);
                parameters.SaleQuote = EntInfo.GetBusinessObject<ISaleQuote>(4);
                parameters.ActionId = null;
                parameters.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.SessionLastPaymentMethod, 0);
                parameters.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.NewSalePaymentType, 0);
                parameters.SessionLayout = SessionStore.Get<LayoutType>(StoreKeys.LayoutType, LayoutType.Service);
            }
            else
            {
                //Create a new sale order
                parameters.CardId = EntityInfo_GetCardId();
                parameters.SaleId = null;
                parameters.SaleQuote = null;
                parameters.ActionId = null;
                parameters.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.SessionLastPaymentMethod, 0);
                parameters.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.NewSalePaymentType, 0);
                parameters.SessionLayout = SessionStore.Get<LayoutType>(StoreKeys.LayoutType, LayoutType.Service);
            }

            return parameters;
        }

        /// <summary>
        /// Resets the context's container before building, so the new order does not inherit the
        /// previous record's container state. A missing container or order throws
        /// ApplicationCacheNotLoaded.
        /// </summary>
        public override ISaleOrder GetNewItem()
        {
            Context.ResetContainer();
            var inAction = EntityInfo_GetSaleRegisterLoadAction();
            var parameters = GetResetParameters(inAction);
            var orderContainer = Context.GetCompositeObjectNewSaleOrderContainer(parameters);

            if (orderContainer == null || orderContainer.SaleOrder == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ApplicationCacheNotLoaded);
            }

            // The converted flags are raised only when a quote id was requested and the container
            // reports a converted quote. IsConverted then changes how OnAfterDataRecordCreated
            // sets the date, tax-inclusive flag and exchange rate.
            if (parameters.SaleId != null && orderContainer.ConvertedSaleQuote != null)
            {
                _alreadyConverted = true;
                IsConverted = true;
            }

            return orderContainer.SaleOrder;
        }

        /// <summary>
        /// Fills a newly created UI record from the container and session: date, card,
        /// tax-inclusive flag, payment details, deposit accounts, freight line, delivery status,
        /// activities and tax label. The container must already hold the new order, since its bank
        /// and undeposited accounts are dereferenced without a null check when the defaults are
        /// first read.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UISaleOrderPayment dataRecord)
        {
            var container = this.GetContainerObject<ISaleOrderContainer>();
            _lastEventIdRead = GetNextEventIdFromContainer();

            // A converted order keeps the date it brought from the quote. Other new records take
            // the last session date, or today when none is stored.
            if (!IsConverted)
            {
                dataRecord.DateOccurred = Context.SessionStore.GetDateTime(StoreKeys.DateOccured, DateUtility.TodayForClient());
            }

            // Matches exactly two parameters: an int card id followed by a
            // SalesLoadActionParameter. Parameter 0 is cleared afterwards, so this block cannot
            // match again for later records on this controller.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Length == 2 && EntInfo.Parameters[0] is Int32 &&
               EntInfo.Parameters[1] is SalesLoadActionParameter)
            {
                ICardLookup cardLookup;
                if (Context.TryGetLookupObject(Convert.ToInt32(EntInfo.Parameters[0]), out cardLookup))
                {
                    dataRecord.Card = ConstructUIModel<ICardLookup, UICardLookup>(cardLookup);
                    SetupUIModel(dataRecord.Card);
                }

                this.SalesLoadAction = (SalesLoadActionParameter)EntInfo.Parameters[1];
                EntInfo.Parameters[0] = null;
            }

            // Recurring and converted orders keep their own tax-inclusive setting. Only fresh
            // orders reuse the value remembered from the last save.
            if (!IsInRecurringMode && !IsConverted)
            {
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
            }

            if (SelectedCard != null)
            {
                // The card's payment details are cloned so that edits on the order do not change
                // the card. If the card has no payment method, the container's default method id
                // is used.
                dataRecord.PaymentDetails = SelectedCard.PaymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.PaymentMethod);
                if (SelectedCard.PaymentDetails.PaymentMethod == null)
                    dataRecord.PaymentDetails.PaymentMethodId = container.PaymentMethodId;
            }
            else
            {
                var uiPaymentDetails = ConstructUIModel<IPaymentDetails, UIPaymentDetails>(container.PaymentDetails);
                SetupUIModel(uiPaymentDetails);
                dataRecord.PaymentDetails = uiPaymentDetails;
            }

            // The defaults are read only on the first new record. Each name is the account's
            // display text, three spaces, then the account name.
            if (_bankAccountName == "")
            {
                _bankAccountId = container.BankAccount.Id;
                var bankDefaultAccount = new UIAccountLookup(container.BankAccount);
                _bankAccountName = bankDefaultAccount.DisplayAccountText + "   " + bankDefaultAccount.AccountName;
                _undepositedFundsAccountId = container.UndepositedFundsAccount.Id;
                var undepositedFundsDefaultAccount = new UIAccountLookup(container.UndepositedFundsAccount);
                _undepositedFundsName = undepositedFundsDefaultAccount.DisplayAccountText + "   " + undepositedFundsDefaultAccount.AccountName;
                if (CompanyPreferences.GroupUndepositedFunds)
                {
                    _isUndeposited = true;
                    _isBank = false;
                }
                else
                {
                    _isBank = true;
                    _isUndeposited = false;
                }
            }

            dataRecord.IsBankAccount = _isBank;
            dataRecord.IsUndepositedFund = _isUndeposited;
            dataRecord.BankAccountName = _bankAccountName;
            dataRecord.UndepositedFundBankAccount = _undepositedFundsName;

            //Edit payment method setting no longer exists. We'll set to true so we have some backward compatibility with the xaml.
            dataRecord.IsEditPaymentMethodAllowed = true;

            // A freight line is created whenever one is required. Its tax code is defaulted here
            // only in recurring mode with a selected card; for other records the card is not yet
            // set at this point.
            if (IsFreightLineRequired())
            {
                ISaleOrderFreightLine freightLine = Context.CreateService<ISaleOrderService>().GetNewFreightLine();
                dataRecord.MakeFreightLine(freightLine);
                if (IsInRecurringMode  && dataRecord.Card != null && SelectedCard != null)
                {
                    var sellingDetails = SelectedCard.SellingDetails;
                    //for recurring, the freight line is added to the datarecord at this point, and the card is not loaded so check and default here.
                    CheckAndDefaultFreightTaxCode(sellingDetails.FreightTaxCodeId, dataRecord);
                }
            }

            // Only plain new orders reset the delivery status; recurring and quote-converted
            // orders keep the status they carry.
            if (!IsInRecurringMode && !IsConvertedFromQuote())
            {
                dataRecord.DeliveryStatus = UIDocumentAction.None;
            }

            SetupUiFieldObjectsForLines(dataRecord, container);

            // OnAfterDataRecordLoaded makes the same subscription, so removing a time-billing line
            // from either kind of record also removes the activity slip lines that reference it.
            dataRecord.Lines.ItemRemoved += Lines_ItemRemoved;
            InitializeLocalizedTaxLabel(dataRecord);

            //If a sales order has been converted from a sales quote, always calculate exchange rate automatically.
            if (IsConverted)
            {
                // For a converted foreign-currency order, the rate is replaced by the currency
                // lookup's manual exchange rate. If the currency is not found, the rate is left as
                // it was.
                if (dataRecord.ForeignCurrencyId.HasValue)
                {
                    ICurrencyLookup currencyLookup;
                    if (Context.TryGetLookupObject(dataRecord.ForeignCurrencyId.Value, out currencyLookup))
                    {
                        dataRecord.CurrencyExchangeRate = currencyLookup.ManualExchangeRate;
                    }
                }
            }
        }

        private void InitializeLocalizedTaxLabel(UISaleOrder dataRecord)
        {
            // New Zealand compliance uses its own tax-code label; every other region shares the
            // default label.
            dataRecord.LocalizedTaxLabel = ComplianceRegion == ComplianceRegion.NewZealand ? Languages.EnterSalesBase_ddlTax_Code_NZ : Languages.EnterSalesBase_ddlTax_Code;
        }

        /// <summary>
        /// Returns true only when parameter 0 is an EnterSalesFormType, there are at least four
        /// parameters, and parameter 3 is ConvertQuoteToOrder. Unlike
        /// EntityInfo_GetSaleRegisterLoadAction, it ignores _alreadyConverted.
        /// </summary>
        private bool IsConvertedFromQuote()
        {
            if ((EntInfo.Parameters != null) && (EntInfo.Parameters[0] as EnterSalesFormType? != null))
            {
                if (EntInfo.Parameters.Length >= 4 && (EntInfo.Parameters[3] as SaleRegisterLoadAction? != null))
                {
                    //forth item has the info whether from quote
                    return (SaleRegisterLoadAction)EntInfo.Parameters[3] == SaleRegisterLoadAction.ConvertQuoteToOrder;
                }
            }

            return false;
        }

        private void CheckAndDefaultFreightTaxCode(int freightTaxCodeId, UISaleOrderPayment dataRecord)
        {
            //if the context already has a freight tax code don't allow this to overwrite it.
            if ((dataRecord.FreightTaxCode == null))
            {
                // Builds the UI tax code through the tax-code service from the id.
                dataRecord.FreightTaxCode = ConstructUIModel<ITaxCodeService, ITaxCode, UITaxCode>(freightTaxCodeId);
            }
        }

        /// <summary>
        /// In edit-template mode the container is loaded by the template's action id with sale id
        /// 0, and its template source is kept for saving. Otherwise a null entity id returns null,
        /// and any other id loads that order. A missing container or order throws
        /// ApplicationCacheNotLoaded.
        /// </summary>
        public override ISaleOrder GetDataObject()
        {
            ISaleOrderContainer orderContainer;

            if (IsInEditTemplateMode)
            {
                orderContainer = Context.GetSaleOrderContainerById(0, true, EditTemplateSource.ActionId);
                TemplateOfEditTemplateSource = orderContainer.TemplateSource;
            }
            else
            {
                if (EntInfo.Id == null)
                    return null;

                orderContainer = Context.GetSaleOrderContainerById((int)EntInfo.Id, false, 0);
            }


            if (orderContainer == null || orderContainer.SaleOrder == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ApplicationCacheNotLoaded);
            }

            return orderContainer.SaleOrder;
        }

        /// <summary>
        /// Prepares a loaded order for editing. It refuses closed orders, caches the deposit
        /// account ids if none are set yet, applies card-based freight and customer tax codes,
        /// attaches the card lookup, and records the original balance due and saved state.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UISaleOrderPayment dataRecord)
        {
            var container = this.GetContainerObject<ISaleOrderContainer>();

            // Closed orders are rejected here by throwing the same exception used when the
            // container is missing.
            if (dataRecord.BusinessObject.Status == SaleOrderStatus.Closed)
            {
                throw new HuxleyUIException(VALNEVIK.Huxley.UI.API.Enums.UIExceptionCode.ApplicationCacheNotLoaded);
            }

            _lastEventIdRead = dataRecord.EventId;

            // Only the account ids are cached, and only when none are set and both accounts are
            // present. The display names and the bank/undeposited choice stay unset until a new
            // record is created.
            if (_bankAccountId == 0 && container.BankAccount != null && container.UndepositedFundsAccount != null)
            {
                _bankAccountId = container.BankAccount.Id;
                _undepositedFundsAccountId = container.UndepositedFundsAccount.Id;
            }

            ICardLookup cardLookup;
            if (SelectedCard != null)
            {
                var sellingDetails = SelectedCard.SellingDetails;
                if (IsFreightLineRequired())
                {
                    CheckAndDefaultFreightTaxCode(sellingDetails.FreightTaxCodeId, dataRecord);
                }

                if (sellingDetails.UseCustomerTaxCode)
                {
                    ITaxCode taxCode;
                    // When the card uses its own tax code, the tax code is looked up by id. An
                    // unknown id leaves CustomerTaxCode null.
                    DataRecord.CustomerTaxCode = Context.TryGetReferenceObject(sellingDetails.TaxCodeId, out taxCode)
                        ? ConstructUIModel<ITaxCode, UITaxCode>(taxCode)
                        : null;
                }
            }
            // The card is taken from the container's order; a null card id becomes 0 in the
            // lookup.
            if (Context.TryGetLookupObject(container.SaleOrder.CardId.GetValueOrDefault(), out cardLookup))
            {
                dataRecord.Card = ConstructUIModel<ICardLookup, UICardLookup>(cardLookup);
                SetupUIModel(dataRecord.Card);
            }

            // Keeps the balance due as loaded, for later comparison while the order is edited.
            OriginalBalanceDue = dataRecord.BalanceDue;
            DataRecord.IsInEditTemplateMode = IsInEditTemplateMode;
            SetupUiFieldObjectsForLines(dataRecord, container);
            SetSavedInfo(dataRecord.BusinessObject);
            // Called after SetSavedInfo.
            ResetDefaultAccountsInLines();

            dataRecord.Lines.ItemRemoved += Lines_ItemRemoved;
            InitializeLocalizedTaxLabel(dataRecord);
        }

        /// <summary>
        /// Only time-billing lines with an activity id are touched. Each gets the matching activity
        /// from the container's LineActivities list, and ids with no match are left without an
        /// activity.
        /// </summary>
        private void SetupUiFieldObjectsForLines(UISaleOrder dataRecord, ISaleOrderContainer container)
        {
            // Load activity
            foreach (var uiSaleLine in
                dataRecord.Lines.OfType<UISaleOrderFinancialLine>())
            {
                var timebillingLine = uiSaleLine as UISaleOrderTimeBillingLine;
                if (timebillingLine != null)
                {
                    if (timebillingLine.BusinessObject.ActivityId.HasValue)
                    {
                        var activity =
                            container.LineActivities.FirstOrDefault(i => i.Id.Equals(timebillingLine.BusinessObject.ActivityId.Value));

                        if (activity != null)
                        {
                            timebillingLine.InjectActivity(ConstructUIModel<IActivity, UIActivity>(activity));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both slip-transaction entry points throw NotImplementedException for sale orders.
        /// </summary>
        internal override void SetLineByConsolidate(UIActivitySlipTransaction slipTransaction, bool notes, ISaleContainer saleContainer)
        {
            throw new NotImplementedException("WIP does not support Sale Orders");
        }

        internal override void SetActivitySlipTransLine(UIActivitySlipTransaction slipTransaction, bool notes, ISaleContainer saleContainer)
        {
            throw new NotImplementedException("WIP does not support Sale Orders");
        }

        void Lines_ItemRemoved(UIObject item)
        {
            var itemLine = item as UISaleOrderTimeBillingLine;
            if (itemLine != null)
            {
                RemoveActivitySlipTransactionLinesReferenced(itemLine);
            }
        }

        /// <summary>
        /// Replaces the payment details with a clone of the selected card's details, but only when
        /// the record already has payment details. Credit terms are copied whenever a card is
        /// selected.
        /// </summary>
        public override void SetSelectedCardPaymentDetails()
        {
            if (SelectedCard != null)
            {
                if (DataRecord.PaymentDetails != null)
                {
                    //We do not want to overwrite select payment method if new card
                    if (SelectedCard.PaymentDetails.PaymentMethod == null)
                    {
                        DataRecord.PaymentDetails = SelectedCard.PaymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.PaymentMethod);
                        DataRecord.PaymentDetails.PaymentMethodId = GetDefaultPaymentMethodId();
                    }
                    else
                        DataRecord.PaymentDetails = SelectedCard.PaymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.PaymentMethod);
                }
                DataRecord.CreditTerms = SelectedCard.CreditTerms;
            }
        }

        protected override int GetLineCount()
        {
            if (!IsDataRecordLoaded)
                return 0;

            // An unloaded record reports zero lines instead of reading DataRecord.
            return DataRecord.Lines.Count();
        }


        /// <summary>
        /// Switches layouts only when the new layout differs from the current one and the base
        /// class accepts the change. All lines are moved out of the record first. They are re-added
        /// as new lines only when copying is requested and neither the old nor the new layout is
        /// Item or TimeBilling; in every other case they are dropped. The freight line is then
        /// recreated or removed for the new layout.
        /// </summary>
        public override bool SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            if (DataRecord != null && DataRecord.EnterSalesLayoutType != layoutType)
            {
                if (!base.SetLayoutType(layoutType, copyLines))
                {
                    return false;
                }

                var orderContainer = this.GetContainerObject<ISaleOrderContainer>();
                var cardId = GetSelectedCardId();
                // A record with no selected card updates the context with card id 0.
                Context.UpdateContext(cardId ?? 0);

                List<IUIEnterSalesLineBase> lines = new List<IUIEnterSalesLineBase>();
                var iLayoutType = DataRecord.EnterSalesLayoutType;
                // The count is taken once and index 0 is removed each pass, so every line is
                // collected in order. With three lines, the loop runs three times and the record
                // ends empty.
                for (int i = 0, count = DataRecord.Lines.Count; i < count; i++)
                {
                    lines.Add(DataRecord.Lines.FirstOrDefault());
                    DataRecord.Lines.RemoveAt(0);
                }

                // Example: Service to Professional with copyLines true copies the lines; Service
                // to Item never copies, even if requested.
                var canCopyLines = copyLines
                                       && iLayoutType != LayoutType.Item && layoutType != LayoutType.Item
                                       && iLayoutType != LayoutType.TimeBilling && layoutType != LayoutType.TimeBilling;

                DataRecord.EnterSalesLayoutType = layoutType;
                if (canCopyLines)
                {
                    foreach (var line in lines)
                    {
                        CloneEnterSalesDataRecordLineItem(AddNewLine(line.LineType), line);
                    }
                }

                // The next event id is read again because it depends on the layout: the Some
                // layout uses the miscellaneous sequence.
                _lastEventIdRead = GetNextEventIdFromContainer();
                if (IsFreightLineRequired())
                {
                    ISaleOrderFreightLine freightLine = Context.CreateService<ISaleOrderService>().GetNewFreightLine();
                    DataRecord.MakeFreightLine(freightLine);

                    if (cardId.HasValue)
                    {
                        var freightTaxCodeId = orderContainer.FreightTaxCodeId;
                        CheckAndDefaultFreightTaxCode(freightTaxCodeId, DataRecord);
                    }
                }
                else
                {
                    DataRecord.RemoveFreightLine();
                }
            }

            return true;
        }

        public override decimal GetSaleAmount()
        {
            // Reads Amount.Value directly.
            return DataRecord.Amount.Value;
        }

        public override decimal GetSaleBalanceDue()
        {
            return DataRecord.BalanceDue;
        }

        public override IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        /// <summary>
        /// True only for an open order that has a back-ordered event id.
        /// </summary>
        public override bool HasBackOrderLink
        {
            get
            {
                var order = DataRecord.BusinessObject;
                return order.BackOrderedEventId != null && order.Status == SaleOrderStatus.Open;
            }
        }

        /// <summary>
        /// Writes the base lifecycle id onto the record's source entity, when there is one, before
        /// returning it.
        /// </summary>
        protected override Guid LifecycleUid()
        {
            var uid = base.LifecycleUid();

            var entity = DataRecord?.Source;
            if (entity != null)
            {
                entity.LifecycleUID = uid;
            }

            return uid;
        }

        private UISaleOrderHeaderLine GetNewHeaderLine()
        {
            return ConstructUIModel<ISaleOrderHeaderLine, UISaleOrderHeaderLine>(ObjectService.GetNewHeaderLine());
        }

        private UISaleOrderSubTotalLine GetNewSubTotalLine()
        {
            var subTotalLine = ConstructUIModel<ISaleOrderSubTotalLine, UISaleOrderSubTotalLine>(ObjectService.GetNewSubTotalLine());
            // New subtotal lines carry the fixed default description "Subtotal".
            subTotalLine.DefaultDescription = "Subtotal";
            return subTotalLine;
        }

        private UISaleOrderTimeBillingLine GetNewTimeBillingLine()
        {
            return ConstructUIModel<ISaleOrderTimeBillingLine, UISaleOrderTimeBillingLine>(ObjectService.GetNewTimeBillingLine());
        }

        private UISaleOrderItemLine GetNewItemLine()
        {
            return ConstructUIModel<ISaleOrderItemLine, UISaleOrderItemLine>(ObjectService.GetNewItemLine());
        }

        /// <summary>
        /// Maps only the Some, Professional and Service layouts to financial line kinds. Any other
        /// layout, including Item and TimeBilling, throws ArgumentException, so callers handle
        /// those two before calling.
        /// </summary>
        private UISaleOrderLineBase GetNewLine(LayoutType type)
        {
            switch (type)
            {
                case LayoutType.Some:
                    return ConstructUIModel<ISaleOrderFinancialLine, UISaleOrderLine>(ObjectService.GetNewMiscellaneousLine());
                case LayoutType.Professional:
                    return ConstructUIModel<ISaleOrderFinancialLine, UISaleOrderLine>(ObjectService.GetNewProfessionalLine());
                case LayoutType.Service:
                    return ConstructUIModel<ISaleOrderFinancialLine, UISaleOrderLine>(ObjectService.GetNewLine());
                default:
                    throw new ArgumentException("Invalid Sale Layout type");
            }
        }

        /// <summary>
        /// Chooses the line kind from the lines collection's layout type, but the default branch
        /// passes the record's EnterSalesLayoutType to GetNewLine.
        /// </summary>
        public override void AddLine(object currentRow)
        {
            UISaleOrderLineBase line;
            switch (DataRecord.Lines.LayoutType)
            {
                case LayoutType.Item:
                    line = GetNewItemLine();
                    break;
                case LayoutType.TimeBilling:
                    line = GetNewTimeBillingLine();
                    break;
                default:
                    line = GetNewLine(DataRecord.EnterSalesLayoutType);
                    break;
            }

            AddOrderLine(currentRow, line);
        }

        /// <summary>
        /// Inserts the new line in front of the given row, found by comparing business-object
        /// references. When the row is not a sale-order line, the line is appended at the end. When
        /// the row is not found, position 0 is kept and the line goes first.
        /// </summary>
        private void AddOrderLine(object currentRow, UISaleOrderLineBase line)
        {
            UISaleOrderLineBase uiLine = currentRow as UISaleOrderLineBase;
            if (uiLine == null)
            {
                DataRecord.Lines.Add(line);
                return;
            }

            UISaleOrderLineBase saleLine = uiLine;
            int currentPosition = 0;
            for (var index = 0; index < DataRecord.Lines.Count; index++)
            {
                if (DataRecord.Lines[index].BusinessObject == saleLine.BusinessObject)
                {
                    currentPosition = index;
                    break;
                }
            }

            DataRecord.Lines.Insert(currentPosition, line);
        }

        public override void AddHeaderLine(object currentRow)
        {
            AddOrderLine(currentRow, GetNewHeaderLine());
        }

        public override void AddSubTotalLine(object currentRow)
        {
            AddOrderLine(currentRow, GetNewSubTotalLine());
        }


        /// <summary>
        /// Header and subtotal lines ignore the layout; normal lines follow the record's layout.
        /// Any other line type leaves newLine null, adds nothing and returns null.
        /// </summary>
        public override IUIEnterSalesLineBase AddNewLine(EnterSalesLineTypes lineType)
        {
            IUIEnterSalesLineBase newLine = null;
            switch (lineType)
            {
                case EnterSalesLineTypes.Header:
                    newLine = GetNewHeaderLine();
                    break;
                case EnterSalesLineTypes.Subtotal:
                    newLine = GetNewSubTotalLine();
                    break;
                case EnterSalesLineTypes.Normal:
                    switch (DataRecord.EnterSalesLayoutType)
                    {
                        case LayoutType.Item:
                            newLine = GetNewItemLine();
                            break;
                        case LayoutType.TimeBilling:
                            newLine = GetNewTimeBillingLine();
                            break;
                        default:
                            newLine = GetNewLine(DataRecord.EnterSalesLayoutType);
                            break;
                    }

                    break;
            }

            if (newLine != null)
            {
                DataRecord.Lines.Add(newLine as UISaleOrderLineBase);
            }

            return newLine;
        }

        /// <summary>
        /// Always builds an item line, whatever the record's layout.
        /// </summary>
        public override IUIEnterSalesLineBase AddNewItemLine()
        {
            IUIEnterSalesLineBase newLine = GetNewItemLine();

            if (newLine != null)
            {
                DataRecord.Lines.Add(newLine as UISaleOrderLineBase);
            }

            return newLine;
        }

        protected override bool IsTaxInclusive
        {
            get { return DataRecord.IsTaxInclusive; }
            set { DataRecord.IsTaxInclusive = value; }
        }

        /// <summary>
        /// Counts the lines before the first whose business object equals the given line's. For
        /// lines [A, B, C], B gives 1; a line not present gives 3, the full count.
        /// </summary>
        protected override int GetLinePosition(IUIEnterSalesLineBase line)
        {
            return DataRecord.Lines.TakeWhile(item => !item.BusinessObject.Equals(line.BusinessObject)).Count();
        }

        protected override IUIEnterSalesLineBase GetLineInPosition(int position)
        {
            // Positions outside 0 to Count-1 return null rather than throwing.
            return position >= 0 && position < DataRecord.Lines.Count ? DataRecord.Lines[position] : null;
        }

        /// <summary>
        /// Exposes the base context typed as IEnterSaleContext, so the sale-order container members
        /// are reachable throughout the class.
        /// </summary>
        private IEnterSaleContext Context
        {
            get { return base.Context; }
        }

        public override IOnlinePaymentViewController OnlinePaymentHelper
        {
            // Created on first use and reused for the life of the controller.
            get { return _onlinePaymentHelper ?? (_onlinePaymentHelper = new OnlinePaymentViewController<UISaleOrderPayment>(this)); }
        }

        public override void LoadTemplateAsNewSales()
        {
            base.LoadTemplateAsNewSales();

            // A template with no date, so DateTime.MinValue or earlier, gets the current client
            // date and time.
            if (DataRecord.DateOccurred <= DateTime.MinValue)
            {
                DataRecord.DateOccurred = DateUtility.NowForClient();
            }
        }

        /// <summary>
        /// When an amount is paid today, the recap carries the record plus a receive-payment event
        /// built from that amount. Otherwise the base parameters are used.
        /// </summary>
        public override object[] GetRecapParameters()
        {
            if (DataRecord.PaidToday != decimal.Zero)
                return new object[] { GetDataRecord(), CreateReceivePaymentEvent(DataRecord.BusinessObject, DataRecord.PaidToday, DataRecord.PaidTodayForeign, DataRecord.PaymentDetails.BusinessObject, "") };
            return base.GetRecapParameters();
        }

        #region Receive Payment Event

        /// <summary>
        /// Returns null when the amount that applies is zero: the foreign amount for foreign sales,
        /// with null counted as 0, otherwise the home amount. The event has one line, which applies
        /// the payment to this order against the accounts receivable default account.
        /// </summary>
        private IReceivePaymentEvent CreateReceivePaymentEvent(ISaleOrder saleOrder, decimal amount, decimal? amountForeign, IPaymentDetails paymentDetails, string memo)
        {
            if (saleOrder.IsForeignSale ? (amountForeign ?? 0) == 0 : amount == 0)
                return null;

            IReceivePaymentEvent receivePaymentEvent = ReceivePaymentEventService.GetNewItem();
            IReceivePaymentToSaleOrderLine receivePaymentSaleOrderLine = ReceivePaymentEventService.GetNewSaleOrderLine();

            receivePaymentEvent.EventId = null; //be sure to null out or else if the Sale Order is being completed with payment on it, the id is being set to need another migration.
            receivePaymentEvent.DateOccurred = saleOrder.DateOccurred;
            var defaultAccounts = Context.DefaultAccounts;
            // The deposit account follows the record's bank/undeposited choice, using the account
            // ids cached when the record was created or loaded.
            receivePaymentEvent.AccountId = DataRecord.IsBankAccount ? _bankAccountId : _undepositedFundsAccountId;
            receivePaymentEvent.CardId = saleOrder.CardId;
            receivePaymentEvent.CategoryId = saleOrder.CategoryId;
            receivePaymentEvent.Memo = memo;
            if(paymentDetails != null)
                receivePaymentEvent.PaymentBankingDetails = paymentDetails.PaymentMethodId != 0 ? paymentDetails : null;
            receivePaymentSaleOrderLine.SaleOrderId = saleOrder.Id;
            receivePaymentSaleOrderLine.Amount.Value = amount;
            if (saleOrder.IsForeignSale)
                receivePaymentSaleOrderLine.AmountForeign = amountForeign ?? 0;
            // First throws InvalidOperationException if the context has no accounts-receivable
            // default account setting.
            var uiAccountsDefaultAccount = defaultAccounts.First(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.AccountsReceivableAccount);
            receivePaymentSaleOrderLine.AccountId = uiAccountsDefaultAccount.AccountId;
            receivePaymentEvent.Lines.Add(receivePaymentSaleOrderLine);
            return receivePaymentEvent;
        }

        /// <summary>
        /// Created from the context on first use and reused afterwards.
        /// </summary>
        private IReceivePaymentEventService ReceivePaymentEventService
        {
            get { return _receivePaymentEventService ?? (_receivePaymentEventService = Context.CreateService<IReceivePaymentEventService>()); }
        }

        #endregion

        /// <summary>
        /// Runs after a successful save. It publishes the recorded event with the record and card
        /// ids, then runs base processing, stores session defaults for the next order, and clears
        /// the object cache. In new mode it finally stores the date and resets the entry.
        /// DataRecord.Card must be set here, since its Id is read without a null check.
        /// </summary>
        protected override void SaveChangesOnAfterSaveSuccess()
        {
            var entRecordPublishEvent = new EnterSalesRecordedPublishEvent(DataRecord.Id, DataRecord.Card.Id);
            Publish(entRecordPublishEvent);

            base.SaveChangesOnAfterSaveSuccess();

            // Saving a template does not change the session defaults used by ordinary orders.
            if (!IsInEditTemplateMode)
            {
                SessionStore.SetInt(StoreKeys.SaveOrder, 1);
                Context.SessionStore.SetString(StoreKeys.CommentSale, DataRecord.Comment);
                LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
            }

            // Only new records store their payment method as the session's last method, which
            // GetResetParameters reads for the next order.
            if (DataRecord.IsNew && DataRecord.PaymentDetails != null)
                Context.SessionStore.SetInt(StoreKeys.SessionLastPaymentMethod, DataRecord.PaymentDetails.PaymentMethodId);

            //since this is executed when the save was successful there must
            //have been cached requirements, therefore the cache should be cleared
            Context.ClearCache(SetType.Object);

            if (EntInfo.Mode == EditMode.New)
            {
                // Only the date part is kept, so the time from a recurring order does not carry
                // into the next entry.
                this.Context.SessionStore.SetDateTime(StoreKeys.DateOccured, DataRecord.DateOccurred.Date); // recurring defines time, only set date
                ResetSaleEntry();
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Clears the dirty state once the container has been processed.
            DataRecord.ResetIsDirty();
        }

        /// <summary>
        /// Does nothing unless the current form type is a sale order. Otherwise it rebuilds the
        /// reset parameters the same way GetNewItem does and copies the record's order, template
        /// state, payment details, deposit choice, paid-today amounts and any slip transaction into
        /// the container.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (Context.SaleFormType != EnterSalesFormType.SaleOrder)
                return;

            base.SetContainerWithObjectsToProcess(container, results);

            var orderContainer = container as ISaleOrderContainer;
            if (orderContainer == null) return;

            var inAction = EntityInfo_GetSaleRegisterLoadAction();
            var parameters = GetResetParameters(inAction);
            orderContainer.ResetParameters = parameters;

            orderContainer.SaleOrder = DataRecord.BusinessObject;
            orderContainer.IsInEditTemplateMode = IsInEditTemplateMode;
            orderContainer.TemplateSource = TemplateOfEditTemplateSource;
            if (DataRecord.PaymentDetails != null)
            {
                orderContainer.PaymentDetails = DataRecord.PaymentDetails.BusinessObject;
            }
            orderContainer.IsUpdateCustomerPaymentDetails = DataRecord.UpdateCustomerPaymentDetails;
            orderContainer.IsPaymentBankAccount = DataRecord.IsBankAccount;
            orderContainer.PaidToday = DataRecord.PaidToday;
            orderContainer.PaidTodayForeign = DataRecord.PaidTodayForeign;
            // The slip transaction is sent only when it has at least one transaction line.
            if (ActivitySlipTransaction != null && ActivitySlipTransaction.TransactionLines.Count > 0)
            {
                orderContainer.ActivitySlipTransactions = new List<IActivitySlipTransaction> { ActivitySlipTransaction.BusinessObject };
            }
            // The container resets for a fresh entry only when not reversing, not forced to exit
            // and not closing on record.
            Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
        }

        public override void SetDocumentAction(DocumentAction documentAction, int saleId)
        {
            // Applies the document action to this single sale id through the object service.
            ObjectService.UpdateDocumentAction(new[] { saleId }, documentAction);
        }

        public override FormInvoiceStatus FormInvoiceStatus
        {
            get { return FormInvoiceStatus.Invoice; }
        }

        /// <summary>
        /// Editable only without payments and outside reversal mode. Then new records are always
        /// editable, and edited records are editable unless their transactions are locked. Any
        /// other mode gives false.
        /// </summary>
        public override bool CurrencyAndExchangeRateAreEditable
        {
            get
            {
                if (!HasPayments() && !InReversalMode)
                {
                    if (EntInfo.Mode == EditMode.New)
                        return true;

                    return EntInfo.Mode == EditMode.Edit && !TransactionsCantBeChanged;
                }
                return false;
            }
        }

        /// <summary>
        /// New records never count as paid. Others compare the foreign paid-to-date for
        /// foreign-currency orders and the home paid-to-date otherwise; any nonzero value counts.
        /// </summary>
        public override bool HasPayments()
        {
            if (EntInfo.Mode == EditMode.New)
                return false;

            return (DataRecord.ForeignCurrencyId.HasValue ? DataRecord.PaidToDateForeign : DataRecord.PaidToDate) != 0;
        }

        /// <summary>
        /// Hybrid means item lines or time-billing lines mixed with ordinary order lines; for
        /// example, item lines plus UISaleOrderLine lines give true. The company preference must
        /// allow hybrid layouts, and a missing record gives false without caching.
        /// </summary>
        public override bool IsHybridLayout
        {
            get
            {
                if (!Context.CompanyPreferences.UseHybridLayout)
                    return false;

                var dataRecord = DataRecord;
                if (dataRecord == null)
                    return false;
                
                if (!_isHybridLayout.HasValue)
                {
                    var lines = dataRecord.GetLines();
                    _isHybridLayout = lines.Any(x => x is UISaleOrderItemLine) && lines.Any(x => x is UISaleOrderLine) ||
                                      lines.Any(x => x is UISaleOrderTimeBillingLine) && lines.Any(x => x is UISaleOrderLine);
                }

                return _isHybridLayout.Value;
            }
        }

        /// <summary>
        /// Uses the cached id first, then the container's next id, then asks the object service,
        /// and stores whatever it finds in _lastEventIdRead.
        /// </summary>
        public override string EventIdRead
        {
            get { return _lastEventIdRead = _lastEventIdRead ?? GetNextEventIdFromContainer() ?? GetNextEventIdFromService(); }
        }

        /// <summary>
        /// The Some layout reads the miscellaneous next id, other layouts the ordinary one. Blank
        /// or whitespace ids become null, so EventIdRead falls through to the service.
        /// </summary>
        string GetNextEventIdFromContainer()
        {
            var container = this.GetContainerObject<ISaleOrderContainer>();
            if (container == null) return null;

            var eventId = GetCurrentLayoutType() == LayoutType.Some ? container.NextMiscSaleOrderId : container.NextSaleOrderId;

            return string.IsNullOrWhiteSpace(eventId) ? null : eventId;
        }

        /// <summary>
        /// Chooses the miscellaneous or ordinary sequence the same way as
        /// GetNextEventIdFromContainer, but asks the object service directly.
        /// </summary>
        string GetNextEventIdFromService()
        {
            return GetCurrentLayoutType() == LayoutType.Some ? ObjectService.GetNextMiscEventId() : ObjectService.GetNextEventId();
        }
    }
}
