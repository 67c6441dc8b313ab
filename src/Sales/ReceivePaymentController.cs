/*
 * Drives the receive-payment screen. It loads or creates a receive-payment event through a context
 * container and presets it from the launch parameters: a bank register split, a bank feed
 * statement line with an account, or a card id with a sale id. It then spreads the amount received
 * across the open invoice and sale order lines. Before a save, SetContainerWithObjectsToProcess
 * puts the payment into the container, together with an optional finance charge sale event and the
 * discount events built per line. After a successful save it stores session defaults for the next
 * payment, sends invoice-payment telemetry and may update the card's payment details. Account ids,
 * services and several flags are looked up on first use and cached in fields, and a sales publish
 * subscription made in the constructor refreshes the lines of a new payment until Dispose releases
 * it.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Utils;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Utils.PaymentDetails;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using System.Collections.Generic;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.API.ValueObjects;
using System.Linq.Expressions;

namespace VALNEVIK.Huxley.UI.Controllers.Sales;

/// <summary>
/// Binds the generic event-controller base to the receive-payment service, business interface, list
/// and UI record types. DataRecord, EntInfo, ObjectService and the preference objects used
/// throughout are inherited from that base.
/// </summary>
public class ReceivePaymentController :
    BaseControllerEvent<IIntReceivePaymentEventService, IReceivePaymentEvent, UIEntityList<UIReceivePaymentEvent, IReceivePaymentEvent>, UIReceivePaymentEvent>
{
    /// <summary>
    /// Copied from the container in GetDataObject and GetNewItem. When it is false, CanReverse and
    /// TransactionsCantBeChanged treat the record as locked.
    /// </summary>
    private bool _isFinanciallyEditable;
    /// <summary>
    /// Template sale event handed over by the container; CreateFinanceChargeEvent uses it before
    /// asking the sale service for a new finance charge.
    /// </summary>
    private ISaleEvent _newSaleEvent;
    /// <summary>
    /// Template line from the same container; CreateFinanceChargeEvent uses it before asking the
    /// sale service for a new line.
    /// </summary>
    private ISaleEventLine _newSaleEventLine;
    /// <summary>
    /// Holds the result of GetMerchantFee. Null means either not looked up yet or no fee was found,
    /// so MerchantFee repeats the lookup on every read while no fee exists.
    /// </summary>
    private MerchantFeeEvent _merchantFee;
    private ITelemetryTracker _telemetryTracker;
    /// <summary>
    /// Created on the first read from the cloud version and the telemetry switch in the context,
    /// then reused.
    /// </summary>
    private ITelemetryTracker TelemetryTracker =>
        _telemetryTracker ??= new TelemetryTracker(Context?.CloudContext?.HuxleyVersion, Context.Config.IsTelemetryEnabled);
    /// <summary>
    /// Null until IsConvertedPayment computes it; after that the value is kept for the life of the
    /// controller.
    /// </summary>
    private bool? _isConvertedPayment;

    private bool _isDirty = false;

    private ISaleEventService _saleService;
    private IAccountService _accountService;
    private ICategoryService _categoryService;
    private IPresentationSalesService _salesPresentationService;
    private UIAccount _defaultBankAccountCustomerReceipts;
    private UIAccount _defaultUndepositedFunds;
    /// <summary>
    /// Set by FirstLoadPresetData when the preset customer matches; it is one of the three
    /// conditions that make IsCloseAfterSaveNeeded true.
    /// </summary>
    private bool _isCloseAfterSave = false;
    /// <summary>
    /// Captured after the container is processed successfully; GetFormReturnValue prefers it to
    /// DataRecord.Id.
    /// </summary>
    private int? _lastSavedReceivePaymentId;
    /// <summary>
    /// This field and the three below cache default account ids. Null means not looked up yet, or
    /// the default entry had no account id, so the lookup runs again on the next call.
    /// </summary>
    private int? _tradeDebitorsId = null;
    private int? _depositsCollectedAccountId = null;
    private int? _discountGivenAccountId = null;
    private int? _financeChargeAccountId = null;
    private bool _isApplyToSale = false;
    /// <summary>
    /// Cached next event id. OnAfterDataRecordCreated and OnAfterLoadReversal set it back to null
    /// so that EventIdRead fetches a fresh one.
    /// </summary>
    private string _lastEventIdRead = null;
    /// <summary>
    /// Memo for IsCalledFrom; once it is set, the launch parameters are not examined again.
    /// </summary>
    private CallingForm? _isCalledFrom;
    /// <summary>
    /// Gates FirstLoadPresetData. SetFirstLoadCompleted clears it, and so does a successful save,
    /// so the preset runs at most once.
    /// </summary>
    private bool _firstLoad = true;

    /// <summary>
    /// The subscription is made here, before any record exists, so the handler must cope with
    /// DataRecord being unset. Dispose relies on _subscription having been assigned in this
    /// constructor.
    /// </summary>
    public ReceivePaymentController()
    {
        LoadDataOnBackgroundWorker = true;
        _isDirty = false;
        SetupSubscriptions();
    }

    /// <summary>
    /// Narrows the base context with a direct cast, which throws if the base context is of another
    /// type.
    /// </summary>
    public new IReceivePaymentContext Context => (IReceivePaymentContext)base.Context;

    /// <summary>
    /// Only a saved record can be reversed, and only when the company does not allow changeable
    /// transactions or this record is not financially editable. This is the
    /// TransactionsCantBeChanged test plus the IsNew check, but without the null guard on
    /// CompanyPreferences.
    /// </summary>
    public bool CanReverse =>
        !DataRecord.IsNew &&
        (!CompanyPreferences.ChangeableTransactions || !_isFinanciallyEditable);

    public bool IsConvertedPayment
    {
        get
        {
            if (!_isConvertedPayment.HasValue)
            {
                // Uses the flag the container carries. The object service is asked with the
                // business object only when there is no container or the container yields no
                // value.
                _isConvertedPayment = Context.GetContainerObject()?.IsLinkedToConvertedDeposit ?? ObjectService.IsLinkedToConvertedDeposit(DataRecord.BusinessObject);
            }
            return _isConvertedPayment.Value;
        }
    }

    public bool IsDirty
    {
        get => _isDirty;
        set => _isDirty = value;
    }

    /// <summary>
    /// A new tax service is created on every access, unlike the three services below, which are
    /// cached in their fields after first use.
    /// </summary>
    private ISaleEventServiceLocalTax TaxLocalService => Context.CreateService<ISaleEventServiceLocalTax>();
    private ISaleEventService SaleService => _saleService ??= Context.CreateService<ISaleEventService>();
    private IAccountService AccountService => _accountService ??= Context.CreateService<IAccountService>();
    private ICategoryService CategoryService => _categoryService ??= Context.CreateService<ICategoryService>();

    private IPresentationSalesService SalesPresentationService
    {
        get { return _salesPresentationService ?? (_salesPresentationService = Context.CreateService<IPresentationSalesService>()); }
    }

    public bool CustomerUseCardTaxCode => CompanyPreferences != null && CompanyPreferences.CustomerUseCardTaxCode;

    public bool TransactionsCantBeChanged
    {
        get { return CompanyPreferences != null && (!CompanyPreferences.ChangeableTransactions || !_isFinanciallyEditable); }
    }

    /// <summary>
    /// Read from the session store, falling back to the company's GroupUndepositedFunds preference.
    /// SaveChangesOnAfterSaveSuccess writes the key after each new payment.
    /// </summary>
    public bool DefaultAccountIsUndepositedFunds
    {
        get { return Context.SessionStore.GetBoolean(StoreKeys.ST_DEFAULTACCOUNT_IS_UNDEPOSITEDFUNDS, CompanyPreferences.GroupUndepositedFunds); }
    }

    public UIAccount DefaultBankAccountCustomerReceipts
    {
        get
        {
            if (_defaultBankAccountCustomerReceipts == null)
            {
                // First throws InvalidOperationException when Context.DefaultAccounts has no
                // deposit-to entry. If GetAccountByID returns null, the lookup repeats on the next
                // read.
                var defaultBankAccountCustomerReceiptsId = Context.DefaultAccounts
                    .First(a => a.SettingType == DefaultAccountSettingType.ReceivePaymentDepositToAccount)
                    .AccountId;
                _defaultBankAccountCustomerReceipts = this.GetAccountByID(defaultBankAccountCustomerReceiptsId);
            }

            return _defaultBankAccountCustomerReceipts;
        }
    }

    public UIAccount DefaultUndepositedFundsAccount
    {
        get
        {
            if (_defaultUndepositedFunds == null)
            {
                // Same pattern as above for the primary undeposited funds entry: First throws when
                // the entry is missing, and the value is cached only if it is non-null.
                var defaultUndepositedFundsID = Context.DefaultAccounts
                        .First(a => a.SettingType == DefaultAccountSettingType.PrimaryUndepositedFundsAccount)
                        .AccountId;
                _defaultUndepositedFunds = this.GetAccountByID(defaultUndepositedFundsID);
            }

            return _defaultUndepositedFunds;
        }
    }

    /// <summary>
    /// Lazy wrapper over RefreshMerchantFee. Because "none found" is also stored as null, a payment
    /// without a fee queries the object service again on every read.
    /// </summary>
    public MerchantFeeEvent MerchantFee
    {
        get
        {
            if (_merchantFee == null)
            {
                RefreshMerchantFee();
            }

            return _merchantFee;
        }
    }

    /// <summary>
    /// Replaces the cached fee unconditionally, even with null; call it after the payment's cash
    /// events have changed.
    /// </summary>
    public void RefreshMerchantFee()
    {
        _merchantFee = GetMerchantFee();
    }

    /// <summary>
    /// True only when a finance charge default entry exists and carries an account id. Unlike
    /// GetFinanceChargeAccountId, a missing entry does not throw here.
    /// </summary>
    public bool IsFinanceChargesLinkedAccountSet()
    {
        IUIDefaultAccount defaultAccount = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.PrimaryFinanceChargeAccount);
        if (defaultAccount != null)
        {
            if (defaultAccount.AccountId != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same test as above for the discounts-given default entry; a screen can use it before
    /// GetDiscountGivenAccountId, which throws when the entry is absent.
    /// </summary>
    public bool IsDiscountsLinkedAccountSet()
    {
        IUIDefaultAccount defaultAccount = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.PrimaryDiscountsGivenAccount);
        if (defaultAccount != null)
        {
            if (defaultAccount.AccountId != null)
            {
                return true;
            }
        }
        return false;
    }

    public UICategory FinanceChargeCategory { get; set; }

    /// <summary>
    /// Null and 0 both clear the category. CreateFinanceChargeEvent reads this property only when
    /// category tracking is on and a category is required.
    /// </summary>
    public void SetFinanceChargeCategory(int? categoryId)
    {
        if (categoryId != null && categoryId != 0)
        {
            FinanceChargeCategory = ConstructUIModel<ICategory, UICategory>(CategoryService.GetItemById((int)categoryId));
        }
        else
        {
            FinanceChargeCategory = null;
        }
    }

    /// <summary>
    /// Null and 0 both clear the account. Otherwise the account is fetched, wrapped and set up as a
    /// UI model before it is assigned to the record.
    /// </summary>
    public void SetAccount(int? accountId)
    {
        if (accountId != null && accountId != 0)
        {
            IAccount account = AccountService.GetItemById((int)accountId);
            UIAccount uiAccount = ConstructUIModel<IAccount, UIAccount>(account);
            SetupUIModel(uiAccount);
            DataRecord.Account = uiAccount;
        }
        else
        {
            DataRecord.Account = null;
        }
    }

    public bool UseCategoryTracking => CompanyPreferences != null && CompanyPreferences.TrackCategories;

    public bool ShowCustomerPurchaseNumber => UserPreferences != null && UserPreferences.ShowCustomerPurchaseNumber;

    public bool RequireCategory => CompanyPreferences != null && CompanyPreferences.RequireCategory == PreferencesUseCategoryTrackingAction.YesRequired;

    /// <summary>
    /// True when the first launch parameter is a BankRegisterSplitInfo, the same test
    /// OnAfterDataRecordCreated uses to preset date, card, account, memo, event id and amount from
    /// the split.
    /// </summary>
    public bool CalledFromBankRegister
    {
        get
        {
            if (EntInfo.Parameters != null && EntInfo.Parameters.Any() && EntInfo.Parameters[0] is BankRegisterSplitInfo)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsApplyToSale { get => _isApplyToSale; set => _isApplyToSale = value; }
    /// <summary>
    /// Reflects only the launch mode; a record opened in any other mode reports false.
    /// </summary>
    public bool CalledForEdit => EntInfo.Mode == EditMode.Edit;

    /// <summary>
    /// Kept in the session store, so the last receipt status carries over to the next new payment.
    /// It is written after every save and read when a new record is created.
    /// </summary>
    public UIDocumentAction LastUsedReceiptStatus
    {
        get => SessionStore.Get<UIDocumentAction>(StoreKeys.ReceiptsLastUsedReceiptStatus);
        set => SessionStore.SetObject(StoreKeys.ReceiptsLastUsedReceiptStatus, value);
    }

    #region Overrides

    /// <summary>
    /// Returns null when EntInfo has no id. In reversal mode the reversal container for that id is
    /// fetched instead of the normal one. A missing container or payment raises EntityNotFound.
    /// Editability and the finance charge templates are captured here exactly as GetNewItem does
    /// for new records.
    /// </summary>
    public override IReceivePaymentEvent GetDataObject()
    {
        if (EntInfo.Id == null)
            return null;

        IReceivePaymentContainer container = InReversalMode
            ? Context.GetReversalContainerObject(Convert.ToInt32(EntInfo.Id))
            : Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
        if (container?.ReceivePayment == null)
        {
            throw new HuxleyUIException(UIExceptionCode.EntityNotFound);
        }

        _isFinanciallyEditable = container.IsFinanciallyEditable;
        _newSaleEvent = container.NewSaleEvent;
        _newSaleEventLine = container.NewSaleEventLine;
        return container.ReceivePayment;
    }

    protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(
        IEnumerable<IUIObject> uiObjects)
    {
        // Drops every base pre-validation result whose secondary code is 4641 and passes all
        // others through unchanged.
        return base.SaveChangesPreValidateObjectsToSave(uiObjects).Where(x => (int)x.SecondaryCode != 4641);
    }

    /// <summary>
    /// Builds the reversing record from the original. The amount is negated, so 150.00 becomes
    /// -150.00. The event id is cleared so that a new number is assigned, and the memo is formatted
    /// from the original event id and card name. Date, tax mode, payment details and receipt status
    /// are copied, and the payment method is locked.
    /// </summary>
    protected override void OnAfterLoadReversal(UIReceivePaymentEvent orginal)
    {
        base.OnAfterLoadReversal(orginal);
        DataRecord.AmountReceived = orginal.AmountReceived * -1;
        DataRecord.EventId = null;
        // Clearing the cache makes EventIdRead fetch a fresh next id rather than reuse one read
        // earlier.
        _lastEventIdRead = null;
        DataRecord.Memo = string.Format(Languages.Event_ReversalMemoText, orginal.EventId, orginal.Card.CardName);
        DataRecord.IsTaxInclusive = orginal.IsTaxInclusive;
        DataRecord.IsEditPaymentMethodAllowed = false;
        DataRecord.PaymentDetails = orginal.PaymentDetails;
        DataRecord.DateOccurred = orginal.DateOccurred;
        DataRecord.ReceiptStatus = orginal.ReceiptStatus;
    }

    /// <summary>
    /// Presets a newly created record. The finance charge line is set up first. The bank feed path
    /// then returns early. Otherwise split values or session defaults are applied, card lines get
    /// their linked sale lines, an account is chosen, the base runs, and split amounts are
    /// auto-applied last.
    /// </summary>
    protected override void OnAfterDataRecordCreated(UIReceivePaymentEvent dataRecord)
    {
        _lastEventIdRead = null;

        IReceivePaymentContainer container = Context.GetContainerObject();
        // The finance charge line comes from the container when it has one, otherwise from a fresh
        // sale event line; in both cases it is then pointed at trade debtors with sale event id 0.
        if (container?.NewFinanceChargeLine != null)
        {
            dataRecord.FinanceChargeLine = container.NewFinanceChargeLine;
        }
        else
        {
            dataRecord.FinanceChargeLine = ObjectService.GetNewSaleEventLine();
        }

        dataRecord.FinanceChargeLine.AccountId = GetTradeDebitorsAccountId();
        dataRecord.FinanceChargeLine.SaleEventId = 0;

        // This branch returns before base.OnAfterDataRecordCreated, the session date, the session
        // account and the line setup below, so none of them apply to records opened from bank feed
        // matching.
        if (IsCalledFrom(CallingForm.MatchTransactions))
        {
            SetBankFeedStatementLineDefaults(dataRecord);
            dataRecord.IsEditPaymentMethodAllowed = true;
            dataRecord.ReceiptStatus = LastUsedReceiptStatus;
            return;
        }

        // Nullable struct: it has a value only when the first launch parameter is a
        // BankRegisterSplitInfo.
        BankRegisterSplitInfo? splitInfo = null;
        if (EntInfo.Parameters != null)
        {
            if (EntInfo.Parameters.Length != 0)
            {
                if (EntInfo.Parameters[0] is BankRegisterSplitInfo)
                {
                    splitInfo = (BankRegisterSplitInfo)EntInfo.Parameters[0];
                }
            }
        }

        if (splitInfo == null)
        {
            // Without a split, the date defaults to the issue date last stored in the session, or
            // today for the client when none is stored.
            dataRecord.DateOccurred = Context.SessionStore.GetDateTime(StoreKeys.ST_DOCUMENT_ISSUE_DATE, DateUtility.TodayForClient());
        }
        else
        {
            dataRecord.DateOccurred = splitInfo.Value.Date;
            dataRecord.BusinessObject.CardId = splitInfo.Value.CardID;
            dataRecord.BusinessObject.AccountId = splitInfo.Value.AccountID;
            dataRecord.Memo = splitInfo.Value.Memo;
            dataRecord.BusinessObject.EventId = splitInfo.Value.EventId;
            dataRecord.AmountReceived = splitInfo.Value.Amount;
        }

        // Lines are prepared only when the record already has a card. Invoice lines receive a new
        // sale event line posted to trade debtors, and sale order lines receive a new sale order
        // line posted to the deposits collected account. Every line then has its discount reset.
        if (dataRecord.Card != null)
        {
            foreach (UIReceivePaymentEventLineInput line in dataRecord.Lines.OfType<UIReceivePaymentEventLineInput>())
            {
                if (line.LineType == SaleRegisterType.Sale)
                {
                    line.InjectParentEvent(dataRecord);
                    IReceivePaymentToSaleEventLine saleEventLine = ObjectService.GetNewSaleEventLine();
                    saleEventLine.SaleEventId = line.SaleId;
                    saleEventLine.AccountId = GetTradeDebitorsAccountId();
                    line.InjectNewSaleLine(saleEventLine);
                }

                if (line.LineType == SaleRegisterType.SaleOrder)
                {
                    line.InjectParentEvent(dataRecord);
                    IReceivePaymentToSaleOrderLine saleEventLine = ObjectService.GetNewSaleOrderLine();
                    saleEventLine.SaleOrderId = line.SaleId;
                    saleEventLine.AccountId = GetDepositsCollectedAccountId();
                    line.InjectNewSaleLine(saleEventLine);
                }

                line.ResetDiscount();
            }
        }

        if (splitInfo == null)
        {
            // The account last used for a saved payment is taken from the session, but only
            // without a split, because the split has already set AccountId on the business object.
            dataRecord.Account = this.GetAccountByID(Context.SessionStore.GetInt(StoreKeys.ST_ACCOUNTID));
        }

        // Fallback when no account was found: the first active bank account, or else the first
        // active credit card account, from a lookup controller that is disposed right after.
        if (dataRecord.Account == null)
        {
            using (AccountLookupController accountController = this.ConstructController<AccountLookupController>())
            {
                if (accountController != null)
                {
                    accountController.AccListType = AccountListType.DefaultAccountCombo;
                    dataRecord.Account = accountController.GetDefaultAccount(account => account.SubType == SubAccountType.Bank && !account.IsInactiveAccount) ??
                                         accountController.GetDefaultAccount(account => account.SubType == SubAccountType.CreditCard && !account.IsInactiveAccount);
                }
            }
        }

        dataRecord.IsEditPaymentMethodAllowed = true;
        dataRecord.ReceiptStatus = LastUsedReceiptStatus;

        // The base runs only after the record is fully preset, so whatever it does sees the final
        // values.
        base.OnAfterDataRecordCreated(dataRecord);

        if (splitInfo != null)
        {
            // Passing true applies the split amount to the oldest open invoices whatever the user
            // preference says; the leftover amount returned is ignored here.
            AutoApplyPaymentsOnInvoice(dataRecord.AmountReceived, true);
        }
    }

    /// <summary>
    /// Expects the first launch parameter to be a bank feed statement line with a deposit and the
    /// second a UIAccount, and throws an ArgumentException when either is not.
    /// OnAfterDataRecordCreated calls it only after IsCalledFrom has confirmed both types, so these
    /// checks guard direct calls.
    /// </summary>
    private void SetBankFeedStatementLineDefaults(UIReceivePaymentEvent dataRecord)
    {
        if (dataRecord is null)
        {
            throw new ArgumentNullException(nameof(dataRecord));
        }

        // EntInfo.Parameters binds to 
        //      [0] a UIBankFeedStatementLine
        //      [1] a UIAccount
        if (EntInfo.Parameters[0] as UIBankFeedStatementLine is not UIBankFeedStatementLine bankStatementLine)
        {
            throw new ArgumentException(nameof(bankStatementLine));
        }
        if (!bankStatementLine.Deposit.HasValue)
        {
            throw new ArgumentException("should contain a deposit value", nameof(bankStatementLine));
        }
        if (EntInfo.Parameters[1] as UIAccount is not UIAccount uiAccount)
        {
            throw new ArgumentException(nameof(uiAccount));
        }

        dataRecord.Account = uiAccount;
        dataRecord.DateOccurred = bankStatementLine.Date;
        dataRecord.AmountReceived = bankStatementLine.Deposit.Value;
        if (bankStatementLine.DescriptionDisplay != null)
        {
            // Newlines are removed from the statement description before it is placed into the
            // payment memo format; without a description the memo is left as it was.
            dataRecord.Memo = string.Format(Languages.ReceivePayment_Payment_Memo, bankStatementLine.DescriptionDisplay.Replace(Environment.NewLine, string.Empty));
        }
        dataRecord.IsTaxInclusive = true;
    }

    public void SetFirstLoadCompleted()
    {
        _firstLoad = false;
    }

    /// <summary>
    /// Closing after save is needed for bank feed matching, for bank register splits, or after
    /// FirstLoadPresetData matched a preset customer.
    /// </summary>
    public bool IsCloseAfterSaveNeeded => IsCalledFrom(CallingForm.MatchTransactions) || CalledFromBankRegister || _isCloseAfterSave;

    /// <summary>
    /// Runs only on the first load when there are at least two launch parameters and the second is
    /// an int sale id. The first parameter is then cast to int as the card id, which throws if it
    /// is anything else. A record whose card differs from that id is left untouched.
    /// </summary>
    public void FirstLoadPresetData(UIReceivePaymentEvent dataRecord)
    {
        if (_firstLoad && EntInfo.Parameters != null && EntInfo.Parameters.Length > 1 && EntInfo.Parameters[1] is int)
        {
            bool correctCustomer = false;
            if (dataRecord.Card == null)
            {
                dataRecord.Card = dataRecord.BuildLookup<UICardLookup, ICardLookup>((int)EntInfo.Parameters[0]);
                correctCustomer = true;
            }
            else
            {
                if (dataRecord.Card.Id == (int)EntInfo.Parameters[0])
                {
                    correctCustomer = true;
                }
            }

            if (correctCustomer)
            {
                UpdateAmounts(dataRecord);

                // Casts the card entity to ICustomer, so this preset assumes the card is a
                // customer; the customer's payment details are then copied through
                // SetPaymentDetails.
                UICustomer card = new(((ICustomer)dataRecord.CardEntity.BusinessObject));
                card.SetContext(Context);
                SetPaymentDetails(card.PaymentDetails);
                _isCloseAfterSave = true;
            }
        }
    }

    /// <summary>
    /// Finds the line whose SaleId equals the second launch parameter and pays it in full in that
    /// line's own currency. For example, a local line with TotalDue 250.00 gets AppliedAmount
    /// 250.00, and the record's AmountReceived becomes 250.00. A missing line or a null total due
    /// changes nothing.
    /// </summary>
    private void UpdateAmounts(UIReceivePaymentEvent dataRecord)
    {
        int SaleID = (int)EntInfo.Parameters[1];
        IUIReceivePaymentEventLine line = dataRecord.Lines.FirstOrDefault(x => x.SaleId == SaleID);
        if (line != null)
        {
            var isForeign = line.ForeignCurrencyId.HasValue;
            if (isForeign)
            {
                if (line.TotalDueForeign != null)
                {
                    line.AppliedAmountForeign = (decimal)line.TotalDueForeign;
                    dataRecord.AmountReceivedForeign = (decimal)line.TotalDueForeign;
                }
            }

            if (!isForeign)
            {
                if (line.TotalDue != null)
                {
                    line.AppliedAmount = (decimal)line.TotalDue;
                    dataRecord.AmountReceived = (decimal)line.TotalDue;
                }
            }
        }
    }

    /// <summary>
    /// Null is ignored. Otherwise the record receives the clone made with the BankAccountFields
    /// option rather than the passed instance.
    /// </summary>
    public void SetPaymentDetails(UIPaymentDetails paymentDetails)
    {
        if (paymentDetails != null)
        {
            DataRecord.PaymentDetails = paymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.BankAccountFields);
        }
    }

    /// <summary>
    /// Copies the stored amounts into the screen fields, with the foreign amount defaulting to 0
    /// when absent. The payment method stays editable only while transactions can still be changed.
    /// </summary>
    protected override void OnAfterDataRecordLoaded(UIReceivePaymentEvent dataRecord)
    {
        dataRecord.AmountReceived = dataRecord.BusinessObject.Amount.Value;
        dataRecord.AmountReceivedForeign = dataRecord.BusinessObject.AmountForeign.GetValueOrDefault();
        dataRecord.IsEditPaymentMethodAllowed = !TransactionsCantBeChanged;
    }

    public IEnumerable<int> SaleEventIdsToPrint => Context.ListOfSaleEventToPrint;

    /// <summary>
    /// Collects one telemetry item per line that carries a nonzero applied-plus-discount total. For
    /// input lines, only invoice lines count. With no such line it returns null, and the caller
    /// then sends nothing. Example: a line with applied 0 and discount 0 is skipped, while applied
    /// 100 and discount 5 is included.
    /// </summary>
    internal static InvoicePaymentTrackableModel BuildInvoicePaymentTelemetryModel(UIReceivePaymentEvent dataRecord, int? savedReceivePaymentId = null)
    {
        var linkedTransactions = new List<InvoicePaymentLineItem>();
        foreach (var line in dataRecord.Lines)
        {
            switch (line)
            {
                case UIReceivePaymentToSaleEventLine receivedPaymentToInvoiceLine:
                    if (receivedPaymentToInvoiceLine.AppliedAmount + receivedPaymentToInvoiceLine.DiscountAmount == 0)
                        continue;

                    linkedTransactions.Add(new InvoicePaymentLineItem
                    {
                        TransactionId = receivedPaymentToInvoiceLine.SaleEventId,
                        AppliedAmount = receivedPaymentToInvoiceLine.AppliedAmount,
                        DiscountAmount = GetDiscountAmountForInvoicePaymentTelemetry(
                            receivedPaymentToInvoiceLine.AppliedAmount,
                            receivedPaymentToInvoiceLine.TotalDue,
                            receivedPaymentToInvoiceLine.DiscountAmount)
                    });
                    break;
                case UIReceivePaymentEventLineInput receivedPaymentToInvoiceLineInput:
                    {
                        if (receivedPaymentToInvoiceLineInput.LineType != SaleRegisterType.Sale)
                            continue;

                        if (receivedPaymentToInvoiceLineInput.AppliedAmount + receivedPaymentToInvoiceLineInput.DiscountAmount == 0)
                            continue;

                        linkedTransactions.Add(new InvoicePaymentLineItem
                        {
                            TransactionId = receivedPaymentToInvoiceLineInput.SaleId,
                            TransactionUid = receivedPaymentToInvoiceLineInput.SaleUid,
                            AppliedAmount = receivedPaymentToInvoiceLineInput.AppliedAmount,
                            DiscountAmount = GetDiscountAmountForInvoicePaymentTelemetry(
                                receivedPaymentToInvoiceLineInput.AppliedAmount,
                                receivedPaymentToInvoiceLineInput.TotalDue,
                                receivedPaymentToInvoiceLineInput.DiscountAmount)
                        });
                        break;
                    }
            }
        }

        if (linkedTransactions.Count == 0) return null;

        return new InvoicePaymentTrackableModel
        {
            TransactionId = savedReceivePaymentId,
            TransactionUid = dataRecord.BusinessObject.TransactionUID,
            Amount = dataRecord.AmountReceived,
            LinkedTransactions = linkedTransactions
        };
    }

    /// <summary>
    /// A discount is reported only when the applied amount reaches the total due. For example,
    /// applied 95 against 100 due gives null, while applied 100 against 100 due with discount 5
    /// gives 5. A null total due always gives null.
    /// </summary>
    private static decimal? GetDiscountAmountForInvoicePaymentTelemetry(decimal appliedAmount, decimal? totalDue, decimal discountAmount)
    {
        if (totalDue == null) return null;
        if (appliedAmount < totalDue.Value) return null;
        return discountAmount;
    }

    /// <summary>
    /// Tracks only new payments in an online file with a loaded record. Any exception is caught
    /// here, so a telemetry failure never propagates out of the after-save step.
    /// </summary>
    private void TryTrackInvoicePaymentTelemetry()
    {
        try
        {
            if (DataRecord == null) return;
            if (EntInfo.Mode != EditMode.New) return;
            if (!Context.IsOnlineFile) return;

            InvoicePaymentTrackableModel telemetryModel = BuildInvoicePaymentTelemetryModel(DataRecord, Context.SavedReceivePaymentId);
            if (telemetryModel == null) return;

            TelemetryTracker?.TrackInvoicePayment(telemetryModel);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// For new payments, the undeposited-funds choice, the date and the account id are stored in
    /// the session, and OnAfterDataRecordCreated and DefaultAccountIsUndepositedFunds read them for
    /// the next new payment. The cash cache is refreshed and telemetry sent before any card payment
    /// details are updated.
    /// </summary>
    protected override void SaveChangesOnAfterSaveSuccess()
    {
        base.SaveChangesOnAfterSaveSuccess();
        _firstLoad = false;

        if (EntInfo.Mode == EditMode.New)
        {
            if (DefaultUndepositedFundsAccount != null)
            {
                Context.SessionStore.SetBoolean(StoreKeys.ST_DEFAULTACCOUNT_IS_UNDEPOSITEDFUNDS, DataRecord.Account == DefaultUndepositedFundsAccount);
            }
            Context.SessionStore.SetDateTime(StoreKeys.ST_DOCUMENT_ISSUE_DATE, DataRecord.DateOccurred.Date);

            if (DataRecord.Account != null)
            {
                Context.SessionStore.SetInt(StoreKeys.ST_ACCOUNTID, DataRecord.Account.Id);
            }
        }

        LastUsedReceiptStatus = DataRecord.ReceiptStatus;

        Context.RefreshCache(SetType.Cash);

        TryTrackInvoicePaymentTelemetry();

        // Payment details are written back only when the user asked for it. Customers and
        // suppliers use different updates, and other card types are left alone.
        if (IsDataRecordLoaded && DataRecord != null && DataRecord.UpdateCustomerPaymentDetails && DataRecord.PaymentDetails != null)
        {
            switch (DataRecord.Card.Type)
            {
                case CardType.Customer:
                    this.UpdateCustomerPaymentDetails(DataRecord.Card.Id, DataRecord);
                    break;
                case CardType.Supplier:
                    this.UpdateSupplierRefundDetails(DataRecord.Card.Id, DataRecord);
                    break;
            }
        }
    }

    /// <summary>
    /// Fills the container that the save processes: the business object, the finance charge event
    /// (null unless the record is new with a nonzero charge), the discount map and the screen
    /// constants. The print list is cleared first. Local validation results are added only when the
    /// record can perform the save.
    /// </summary>
    protected override void SetContainerWithObjectsToProcess(
        IObjectContainer container,
        List<IUIValidationResult> results)
    {
        base.SetContainerWithObjectsToProcess(container, results);

        IReceivePaymentContainer c = container as IReceivePaymentContainer;
        if (c == null) return;

        UIReceivePaymentEvent record = DataRecord;
        if (record == null) return;

        c.ReceivePayment = record.BusinessObject;

        Context.ClearListofSaleEventToPrintId();

        if (c.ReceivePayment.PaymentBankingDetails != null)
        {
            // An empty payment method is not saved with the receipt
            if (c.ReceivePayment.PaymentBankingDetails.PaymentMethodId == 0)
            {
                c.ReceivePayment.PaymentBankingDetails = null;
            }
        }

        ISaleEvent financeChargeEvent = null;
        if (record.IsNew && record.FinanceCharge != 0)
        {
            financeChargeEvent = CreateFinanceChargeEvent();
        }

        c.financeCharge = financeChargeEvent;

        // Only the dictionary output is kept here. Each discount event maps to the id of its sale
        // or order and whether that is a sale order.
        CreateDiscounts(out Dictionary<ISaleEvent, KeyValuePair<int, bool>> discounts);

        c.BUSINESSEVENTPROPERTY_CREATEDBYSCREEN = EventPropertyKeys.CreatedByScreen;
        c.BUSINESSEVENTPROPERTY_ISTAXINCLUSIVEONSCREEN = EventPropertyKeys.IsTaxInclusiveOnScreen;
        if (DataRecord.Card != null)
        {
            c.CardName = DataRecord.Card.CardName;
        }
        // The settle memo is a format string with two placeholders; it and the window id are
        // passed to the container as they stand.
        c.SettleMemoText = "{0}: Credit from {1}";
        c.SettleReturnsandCreditsWindowID = 32;
        c.SaleDiscount = discounts;
        c.IsApplyToSale = _isApplyToSale;

        if (!record.CanPerformSave)
        {
            return;
        }

        IUIValidatableLocal uiValLocal = DataRecord as IUIValidatableLocal;
        if (uiValLocal != null)
        {
            results.AddRange(uiValLocal.ValidationResultsLocal());
        }
    }

    /// <summary>
    /// The saved id is read from the context right after processing succeeds, before the dirty
    /// state is reset.
    /// </summary>
    protected override void OnProcessContainerSuccess()
    {
        base.OnProcessContainerSuccess();

        _lastSavedReceivePaymentId = Context.SavedReceivePaymentId;

        DataRecord.ResetIsDirty();
    }

    // This informs the framework if this was a failure in the save or not.
    public int? GetFormReturnValue()
    {
        // Prefers the id captured after a successful save and falls back to the record's own id.
        return _lastSavedReceivePaymentId is int id ? id : DataRecord.Id;
    }
    #endregion

    #region GetNewItem Overrides

    /// <summary>
    /// When the first launch parameter is an int card id, the container is created for that card;
    /// otherwise a general new container is used. Editability and templates are captured as in
    /// GetDataObject.
    /// </summary>
    public override IReceivePaymentEvent GetNewItem()
    {
        var cardId = GetEntInfoParameterCardId();
        IReceivePaymentContainer container = cardId.HasValue
            ? Context.GetNewContainerObjectForCard(cardId.Value)
            : Context.GetNewContainerObject();
        _isFinanciallyEditable = container.IsFinanciallyEditable;
        _newSaleEvent = container.NewSaleEvent;
        _newSaleEventLine = container.NewSaleEventLine;
        return container.ReceivePayment;
    }

    public IEnumerable<IUIValidationResult> GetValidationResults()
    {
        return DataRecord.FirstValidationResults();
    }

    /// <summary>
    /// Returns the first launch parameter only when it is an int; null, empty or other types give
    /// null.
    /// </summary>
    public int? GetEntInfoParameterCardId()
    {
        if (EntInfo.Parameters != null)
        {
            if (EntInfo.Parameters.Length != 0)
            {
                if (EntInfo.Parameters[0] is int)
                {
                    return (int)EntInfo.Parameters[0];
                }
            }
        }
        return null;
    }

    #endregion

    #region Auto Apply methods

    /// <summary>
    /// Virtual so a derived controller can replace the user preference that drives oldest-first
    /// auto-apply.
    /// </summary>
    public virtual bool AutoApplyPayments => UserPreferences.ApplyCustomerPaymentsToOldestInvoice;

    public virtual bool WarnIfOutstandingCredit => UserPreferences.WarnIfCustomerHasOutstandingCredit;

    public decimal AutoApplyPaymentsOnInvoice(decimal amount)
    {
        return AutoApplyPaymentsOnInvoice(amount, AutoApplyPayments);
    }

    /// <summary>
    /// Works only in New mode with the switch on and a record that has a card; otherwise it returns
    /// 0. Finance charges are cleared, then open invoice lines in the record's currency are filled
    /// oldest first, and every matching line is overwritten, including with 0. Example: 300 over
    /// dues of 100, 250 and 80 gives 100, 200 and 0, and returns 0. With 500 it gives 100, 250 and
    /// 80, and returns 70.
    /// </summary>
    private decimal AutoApplyPaymentsOnInvoice(decimal amount, bool autoApplyPayments)
    {
        if ((EntInfo.Mode == EditMode.New & autoApplyPayments) && DataRecord != null && DataRecord.Card != null)
        {
            decimal totalAppliedAmount = amount;
            DataRecord.FinanceCharge = 0;
            DataRecord.FinanceChargeForeign = 0;

            // Line status is compared with the localised text of Open, so it matches the display
            // string and not a status code.
            IOrderedEnumerable<IUIReceivePaymentEventLine> lines = DataRecord.Lines.Where(x =>
                x.LineType == SaleRegisterType.Sale && x.ForeignCurrencyId == DataRecord.ForeignCurrencyId &&
                x.Status == SaleRegisterStatus.Open.GetLocalisedText(ProductProfile)).OrderBy(x => x.Date);

            if (IsDataRecordForeignCurrency)
            {
                foreach (IUIReceivePaymentEventLine line in lines)
                {
                    if (line.TotalDueForeign.GetValueOrDefault() > totalAppliedAmount)
                    {
                        line.AppliedAmountForeign = totalAppliedAmount == 0 ? 0 : totalAppliedAmount;
                        totalAppliedAmount = 0;
                    }
                    else
                    {
                        line.AppliedAmountForeign = line.TotalDueForeign != null ? (decimal)line.TotalDueForeign : 0;
                        totalAppliedAmount -= line.TotalDueForeign.GetValueOrDefault();
                    }
                }
            }
            else
            {
                foreach (IUIReceivePaymentEventLine line in lines)
                {
                    if (line.TotalDue.GetValueOrDefault() > totalAppliedAmount)
                    {
                        line.AppliedAmount = totalAppliedAmount == 0 ? 0 : totalAppliedAmount;
                        totalAppliedAmount = 0;
                    }
                    else
                    {
                        line.AppliedAmount = line.TotalDue != null ? (decimal)line.TotalDue : 0;
                        totalAppliedAmount -= line.TotalDue.GetValueOrDefault();
                    }
                }
            }

            return ((decimal)totalAppliedAmount);
        }
        return 0;
    }

    /// <summary>
    /// Applies only to customer cards. The customer's own selling memo wins; when it is empty, the
    /// default payment memo is formatted with the card name.
    /// </summary>
    public void UpdateMemo()
    {
        if (DataRecord == null || DataRecord.Card == null)
        {
            return;
        }

        if (DataRecord.CardEntity.BusinessObject is ICustomer customer)
        {
            DataRecord.Memo = string.IsNullOrEmpty(customer.SellingDetails.Memo) ?
                string.Format(Languages.ReceivePayment_Payment_Memo, DataRecord.Card.CardName) : customer.SellingDetails.Memo;
        }
    }

    /// <summary>
    /// First throws when there is no trade debtor default entry. If the entry has no account id,
    /// the cache stays null and this returns 0, while the three getters below return -1 in that
    /// case.
    /// </summary>
    public int GetTradeDebitorsAccountId()
    {
        if (_tradeDebitorsId == null)
        {
            _tradeDebitorsId = Context.DefaultAccounts
                .First(x => x.SettingType == DefaultAccountSettingType.PrimaryTradeDebtorAccount)
                .AccountId;
        }

        return _tradeDebitorsId.GetValueOrDefault();
    }

    public int GetDepositsCollectedAccountId()
    {
        if (_depositsCollectedAccountId == null)
        {
            _depositsCollectedAccountId = Context.DefaultAccounts
                .First(x => x.SettingType == DefaultAccountSettingType.PrimaryDepositHoldingAccount)
                .AccountId;
        }

        return _depositsCollectedAccountId ?? -1;
    }

    public int GetDiscountGivenAccountId()
    {
        if (_discountGivenAccountId == null)
        {
            _discountGivenAccountId = Context.DefaultAccounts
                .First(x => x.SettingType == DefaultAccountSettingType.PrimaryDiscountsGivenAccount)
                .AccountId;
        }

        return _discountGivenAccountId ?? -1;
    }

    public int GetFinanceChargeAccountId()
    {
        if (_financeChargeAccountId == null)
        {
            _financeChargeAccountId = Context.DefaultAccounts
                .First(x => x.SettingType == DefaultAccountSettingType.PrimaryFinanceChargeAccount)
                .AccountId;
        }

        return _financeChargeAccountId ?? -1;
    }

    /// <summary>
    /// Returns null unless the record is new with a nonzero finance charge. The event reuses the
    /// container template when there is one. Its memo uses the record's event id or else
    /// EventIdRead. A category is set only when tracking is on and required. It has one line of the
    /// charge amount on the finance charge account, whose tax code is applied locally.
    /// </summary>
    public ISaleEvent CreateFinanceChargeEvent()
    {
        ISaleEvent saleEvent = null;
        if (DataRecord != null && DataRecord.IsNew && DataRecord.FinanceCharge != 0)
        {
            saleEvent = _newSaleEvent ?? SaleService.GetNewFinanceCharge();
            saleEvent.DateOccurred = DataRecord.DateOccurred.Date;
            saleEvent.AccountId = GetTradeDebitorsAccountId();
            saleEvent.Memo = ("Finance Charge; " + DataRecord.Card.CardName + "; " + (DataRecord.BusinessObject.EventId ?? EventIdRead));

            if (UseCategoryTracking && RequireCategory)
            {
                saleEvent.CategoryId = (FinanceChargeCategory != null) ? FinanceChargeCategory.Id : (int?)null;
            }
            else
            {
                saleEvent.CategoryId = null;
            }

            saleEvent.CardId = DataRecord.Card.Id;
            saleEvent.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)CreatedByScreen.SaleDiscount));
            saleEvent.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));

            ISaleEventLine saleEventLine = _newSaleEventLine ?? SaleService.GetNewLine();
            saleEventLine.Amount.Value = DataRecord.FinanceCharge;
            saleEventLine.AccountId = GetFinanceChargeAccountId();
            saleEvent.Lines.Add(saleEventLine);
            // The index of the added line is what SetTaxLocally uses to find the line to tax.
            int lineNum = saleEvent.Lines.IndexOf(saleEventLine);

            // Calculate the Tax code on the transaction
            ITaxCode taxCode = null;
            if (saleEventLine.AccountId != 0)
            {
                IAccount account;
                // The account is looked up in the context's reference cache first, and the account
                // service is asked only on a miss; its linked tax code becomes the line's tax
                // code.
                if (!Context.TryGetReferenceObject(saleEventLine.AccountId.Value, out account))
                {
                    account = AccountService.GetItemById(saleEventLine.AccountId.Value);
                }
                UIAccount uiAccount = ConstructUIModel<IAccount, UIAccount>(account);
                SetupUIModel(uiAccount);
                if (uiAccount != null)
                {
                    taxCode = ((ITaxCode)uiAccount.LinkedTaxCode.BusinessObject);
                }
            }

            var taxCodeMap = (IDictionary<int, ITaxCode>)Context.GetCachedItemMap<ITaxCode>();
            TaxLocalService.SetTaxLocally(saleEvent, lineNum, taxCode, DataRecord.FinanceCharge, taxCodeMap);
        }

        return saleEvent;
    }

    /// <summary>
    /// Public form that discards the dictionary and returns only the helper list.
    /// </summary>
    public IEnumerable<UIApplySaleDiscountHelper> CreateDiscounts()
    {
        return CreateDiscounts(out var _);
    }

    /// <summary>
    /// Returns an empty list and map when there is no card. Only discount lines in the record's
    /// currency with DiscountRequired set produce a discount event, built from the line's sale or
    /// sale order. The memo names the card and that document's event id, or the auto-increment text
    /// when the id is empty.
    /// </summary>
    protected IEnumerable<UIApplySaleDiscountHelper> CreateDiscounts(out Dictionary<ISaleEvent, KeyValuePair<int, bool>> discountList)
    {
        IList<UIApplySaleDiscountHelper> list = new List<UIApplySaleDiscountHelper>();
        discountList = new Dictionary<ISaleEvent, KeyValuePair<int, bool>>();
        if (DataRecord.Card == null)
        {
            return list;
        }
        string cardName = DataRecord.Card.CardName;

        int? selectedCurrencyId = DataRecord.ForeignCurrencyId;
        foreach (IUISourceSaleObjectDiscountLine line in DataRecord.Lines.Where(a => a.ForeignCurrencyId == selectedCurrencyId).OfType<IUISourceSaleObjectDiscountLine>().Where(x => x.DiscountRequired))
        {
            ISaleEvent discountEventObject = null;
            string saleId = "";
            if (line.LineType == SaleRegisterType.Sale)
            {
                UISaleEvent saleObject = (UISaleEvent)line.SaleObject;
                if (saleObject != null)
                {
                    discountEventObject = SaleService.GetNewDiscount(saleObject.BusinessObject, line.DiscountGiven);
                    saleId = saleObject.BusinessObject.EventId;
                }
            }

            if (line.LineType == SaleRegisterType.SaleOrder)
            {
                UISaleOrder saleObject = (UISaleOrder)line.SaleObject;
                if (saleObject != null)
                {
                    discountEventObject = SaleService.GetNewDiscount(saleObject.BusinessObject, line.DiscountGiven);
                    saleId = saleObject.BusinessObject.EventId;
                }
            }

            if (String.IsNullOrEmpty(saleId))
            {
                saleId = Languages.Enum_Transactions_AutoIncrement;
            }

            if (discountEventObject != null)
            {
                discountEventObject.Memo = string.Format("{0}: Discounts on {1}", cardName, saleId);
                discountEventObject.DateOccurred = DataRecord.DateOccurred.Date;
                discountEventObject.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)CreatedByScreen.SaleDiscount));
                discountEventObject.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));

                // Each helper is given the context and card name, and the discount it returns is
                // the key stored in discountList.
                UIApplySaleDiscountHelper discount = new UIApplySaleDiscountHelper(discountEventObject, line.SaleObject.Id, line.LineType == SaleRegisterType.SaleOrder);
                discount.SetContext(Context);
                discount.InitHelper(DataRecord.Card.CardName);

                discountList.Add(discount.GetDiscount(), new KeyValuePair<int, bool>(line.SaleObject.Id, line.LineType == SaleRegisterType.SaleOrder));

                list.Add(discount);
            }
        }

        return list;
    }

    /// <summary>
    /// Only for new payments that are not reversals. Each open invoice is paid in full in the
    /// record's currency, and then the out-of-balance figure is subtracted from the amount
    /// received; for example, an out-of-balance of -50 raises the amount by 50.
    /// </summary>
    public void ReceiveAll(IList<IUIReceivePaymentEventLine> lines)
    {
        if (DataRecord.IsNew && !DataRecord.IsReversal && lines != null)
        {
            if (!IsDataRecordForeignCurrency)
            {
                ReceiveAllLocal(lines);
            }
            else
            {
                ReceiveAllForeign(lines);
            }

            DataRecord.AmountReceivedProxy -= DataRecord.OutOfBalanceProxy;
        }
    }

    private void ReceiveAllLocal(IList<IUIReceivePaymentEventLine> lines)
    {
        // Matches the localised open invoice text. The finance charge is zeroed inside the loop,
        // which has the effect of a single reset but only when at least one line matches.
        foreach (IUIReceivePaymentEventLine line in lines.Where(x => x.Status == Languages.Enum_SaleRegisterStatus_OpenInvoice))
        {
            line.AppliedAmount = line.TotalDue.GetValueOrDefault();
            DataRecord.FinanceCharge = 0;
        }
    }

    private void ReceiveAllForeign(IList<IUIReceivePaymentEventLine> lines)
    {
        foreach (IUIReceivePaymentEventLine line in lines.Where(x => x.Status == Languages.Enum_SaleRegisterStatus_OpenInvoice))
        {
            line.AppliedAmountForeign = line.TotalDueForeign.GetValueOrDefault();
            DataRecord.FinanceChargeForeign = 0;
        }
    }

    /// <summary>
    /// Uses the container's cached return summaries when they belong to the current card, and
    /// queries the presentation service otherwise. The negated sum turns credit balances into a
    /// positive amount; for example, -40 and -10 give 50. It returns 0 with no card or with the
    /// warning preference off.
    /// </summary>
    public decimal GetOutstandingAmount()
    {
        if (DataRecord.Card != null && WarnIfOutstandingCredit)
        {
            IReceivePaymentContainer container = Context.GetContainerObject();
            IEnumerable<ISaleRegisterSummary> oustandingCreditsSumm = (container?.CardSaleSummary?.SaleReturnsSummary == null ||
                                                                       DataRecord.Card.Id != container.CardSaleSummary?.Card?.Id
                    ? SalesPresentationService.GetSaleReturnsSummary(DataRecord.Card.Id)
                    : container.CardSaleSummary.SaleReturnsSummary);

            return -oustandingCreditsSumm.Sum(x => x.BalanceDue);
        }

        return 0;
    }

    /// <summary>
    /// Both cached summaries are used only when both exist and belong to the current card;
    /// otherwise both are queried. The result is invoice balances plus order balances, and 0 when
    /// there is no card.
    /// </summary>
    public decimal GetTotalAmountDue()
    {
        decimal balanceDue = 0;

        if (DataRecord.Card != null)
        {
            IReceivePaymentContainer container = Context.GetContainerObject();
            IEnumerable<ISaleRegisterSummary> openInvoicesSumm = (container?.CardSaleSummary?.SaleOpenInvoicesSummary == null ||
                                                                  container?.CardSaleSummary?.SaleOrdersSummary == null ||
                                                                  DataRecord.Card.Id != container.CardSaleSummary?.Card?.Id
                     ? SalesPresentationService.GetSaleInvoiceSummary(DataRecord.Card.Id)
                     : container.CardSaleSummary.SaleOpenInvoicesSummary);
            IEnumerable<ISaleRegisterSummary> ordersSumm = (container?.CardSaleSummary?.SaleOpenInvoicesSummary == null ||
                                                            container?.CardSaleSummary?.SaleOrdersSummary == null ||
                                                            DataRecord.Card.Id != container.CardSaleSummary?.Card?.Id
                    ? SalesPresentationService.GetSaleOrderSummary(DataRecord.Card.Id)
                    : container.CardSaleSummary.SaleOrdersSummary);

            balanceDue = openInvoicesSumm.Sum(x => x.BalanceDue);
            balanceDue += ordersSumm.Sum(x => x.BalanceDue);
        }

        return balanceDue;
    }

    /// <summary>
    /// Tests the status code, not the localised text used by the apply methods above.
    /// </summary>
    public bool CanAutoApply()
    {
        return DataRecord.Lines.Any(x => x.LineType == SaleRegisterType.Sale && x.StatusCode == SaleRegisterStatus.Open);
    }

    /// <summary>
    /// For each sale return of the card, opens an apply-to-sale controller on that return and
    /// computes the credit as the negation of amount plus tax minus paid. That credit is spread
    /// over the return's invoice lines oldest first, and the result is saved. Example: a credit of
    /// 120 over dues of 100 and 50 gives 100 and 20. The closing message reports whether any line
    /// was visited.
    /// </summary>
    public void AutoApplyOutstandingAmounts()
    {
        if (DataRecord.Card == null)
        {
            return;
        }

        IEnumerable<ISaleRegisterSummary> returns = SalesPresentationService.GetSaleReturnsSummary(DataRecord.Card.Id);
        bool applied = false;

        using (ApplyToSaleController controller = new ApplyToSaleController())
        {
            using (ApplyToSaleContext context = new ApplyToSaleContext(Context))
            {
                controller.InitializeController(context, EntityInfo.Empty);

                foreach (
                    EntityInfo entInfo in
                        returns.Select(
                            saleRegister =>
                            new EntityInfo(parameters: new object[] { saleRegister.Id })))
                {
                    controller.ReinitializeController(entInfo);

                    controller.ResetData();
                    UISettleSaleReturnEvent settleReturn = controller.DataRecord;

                    ISaleEvent returnRecord = controller.DataRecord.LinkedSale;
                    // A return carries negative amounts, so negating amount plus tax minus paid to
                    // date yields the credit still available as a positive figure.
                    decimal amountReceivable = (-(returnRecord.Amount.Value + returnRecord.EffectiveTaxAmount.Value -
                                                  returnRecord.PaidToDate.Value));
                    foreach (IUISettleSaleReturnEventLine line in
                        settleReturn.Lines.Where(x => x.LineType == SaleRegisterType.Sale).OrderBy(x => x.Date).ToList())
                    {
                        if (amountReceivable >= line.TotalDue)
                        {
                            applied = true;

                            amountReceivable -= line.TotalDue;
                            line.AppliedAmount = line.TotalDue;
                        }
                        else
                        {
                            applied = true;
                            line.AppliedAmount = amountReceivable;
                            amountReceivable = 0;
                        }
                    }

                    controller.SaveChanges(controller.DataRecord);
                }

                controller.Dispose();
            }
        }

        MessageBoxAlert.Show(MessageBoxAlertType.Information,
                             (applied ? Languages.ReceivePayment_ApplyCredits : Languages.ReceivePayment_UnableToApplyCredits));
    }

    /// <summary>
    /// Starts at 0 and adds the discounts the presentation service reports for the saved invoice
    /// lines and then the saved order lines, in the record's currency; null or zero results are
    /// skipped.
    /// </summary>
    public decimal? GetTotalDiscountAmountOnEdit()
    {
        decimal? totalDiscAmount = 0;
        IList<IUIReceivePaymentEventLine> lines = DataRecord.Lines;
        List<int> saleLines = lines.OfType<UIReceivePaymentToSaleEventLine>().Select(x => x.SaleId).ToList();

        if (saleLines.Any())
        {
            decimal? discount = IsDataRecordForeignCurrency ? SalesPresentationService.GetSaleEventDiscountAmountForeign(saleLines) : SalesPresentationService.GetSaleEventDiscountAmount(saleLines);
            if (discount != null && discount != 0)
            {
                totalDiscAmount = discount;
            }
        }

        List<int> orderLines = lines.OfType<UIReceivePaymentToSaleOrderLine>().Select(x => x.SaleId).ToList();

        if (orderLines.Any())
        {
            decimal? discount = IsDataRecordForeignCurrency ? SalesPresentationService.GetSaleOrderDiscountAmountForeign(orderLines) : SalesPresentationService.GetSaleOrderDiscountAmount(orderLines);
            if (discount != null && discount != 0)
            {
                totalDiscAmount = totalDiscAmount + discount;
            }
        }

        return totalDiscAmount;
    }
    #endregion

    /// <summary>
    /// Uses the container's next event id when there is a container, else the object service's. The
    /// value is cached until a new record or reversal clears it, or SetNewEventId replaces it.
    /// </summary>
    public string EventIdRead
    {
        get
        {
            if (_lastEventIdRead == null)
            {
                var container = Context.GetContainerObject();
                if (container != null)
                {
                    _lastEventIdRead = container.NextEventId;
                }
                else
                {
                    _lastEventIdRead = ObjectService.GetNextEventId();
                }
            }
            return _lastEventIdRead;
        }
    }

    /// <summary>
    /// Fetches a fresh next event id on demand. The record is checked only for null and is not
    /// otherwise used.
    /// </summary>
    public void SetNewEventId(UIReceivePaymentEvent dataRecord)
    {
        if (dataRecord != null)
        {
            _lastEventIdRead = ObjectService.GetNextEventId();
        }
    }

    public bool PrintDiscountsNow { get; set; }
    public bool PrintFinanceChargesNow { get; set; }

    /// <summary>
    /// Returns false only when the container lists the id among its unpurge ids, and true
    /// otherwise, including when there is no container.
    /// </summary>
    public bool IsPurgeTransaction(int businessEventId)
    {
        var container = Context.GetContainerObject();
        if (container != null && container.UnPurgeTransactionIds != null &&
            container.UnPurgeTransactionIds.Contains(businessEventId))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    ///     Checks if the form is invoked from specific form based on passed in
    ///     parameters type and number of args
    /// </summary>
    public bool IsCalledFrom(CallingForm formToCheck)
    {
        // The first call decides the calling form from the launch parameters and caches it; only
        // MatchTransactions and Unknown can result.
        if (_isCalledFrom != null)
        {
            return (_isCalledFrom.Value == formToCheck);
        }

        _isCalledFrom = CallingForm.Unknown;
        // Figure out which form this dialog has been called from
        if (EntInfo.Parameters != null && EntInfo.Parameters.Count() >= 2)
        {
            if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
            {
                if (EntInfo.Parameters[1] is UIAccount)
                {
                    _isCalledFrom = CallingForm.MatchTransactions;
                }
            }
        }

        return (_isCalledFrom == formToCheck);
    }

    /// <summary>
    /// True for the card-id and sale-id parameter pair that FirstLoadPresetData expects as its
    /// first two launch parameters.
    /// </summary>
    public bool CalledFromSaleOrSaleRegister
    {
        get
        {
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length >= 2)
                {
                    if (EntInfo.Parameters[0] is int)
                    {
                        return (EntInfo.Parameters[1] is int);
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Needs a third launch parameter that is true and a first parameter that is a bank feed
    /// statement line; it then returns that line's card id matched by the rule.
    /// </summary>
    public int? MatchedCardIdInInvoiceRule
    {
        get
        {
            if (EntInfo.Parameters.Count() >= 3)
            {
                if (EntInfo.Parameters[2] is bool)
                {
                    if ((bool)EntInfo.Parameters[2]) // isApplyToInvoiceRule
                    {
                        UIBankFeedStatementLine bankStatementLine = EntInfo.Parameters[0] as UIBankFeedStatementLine;
                        if (bankStatementLine != null)
                        {
                            return bankStatementLine.MatchedCardIdInRule;
                        }
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// An exact match wins. lineNum is then the position among open invoice lines ordered by date,
    /// not an index into DataRecord.Lines, and amountLeft is 0. Without a match, the amount is
    /// auto-applied and the leftover goes to amountLeft.
    /// </summary>
    public void AllocatePaymentToLine(decimal amount, out int? lineNum, out decimal amountLeft)
    {
        amountLeft = 0;
        lineNum = AllocateExactAmount(amount);

        if (lineNum == null)
        {
            // No exact match, so we start autoapplying
            // from the top
            amountLeft = AutoApplyPaymentsOnInvoice(amount);
        }
    }

    /// <summary>
    /// Gives the full amount to the oldest open invoice whose due equals it. For example, dues of
    /// 100 and 75 with an amount of 75 return 1. It returns null when no line matches.
    /// </summary>
    private int? AllocateExactAmount(decimal amount)
    {
        IOrderedEnumerable<IUIReceivePaymentEventLine> lines = DataRecord.Lines
            .Where(x => x.LineType == SaleRegisterType.Sale && x.Status == SaleRegisterStatus.Open.GetLocalisedText(ProductProfile))
            .OrderBy(x => x.Date);

        for (int i = 0; i < lines.Count(); i++)
        {
            IUIReceivePaymentEventLine line = lines.ElementAt(i);
            if (line.TotalDue.GetValueOrDefault() == amount)
            {
                line.AppliedAmount = amount;
                return i;
            }
        }

        return null;
    }

    #region IUIListRefresh methods
    /// <summary>
    /// Works only for a new record with a business object and a card, under a context that supports
    /// container resets. The reset is forced while the lines are refreshed with the amounts
    /// captured just before, and the finally block switches it back to NoReset even if the refresh
    /// throws.
    /// </summary>
    public void RefreshLinesList()
    {
        if (null == DataRecord)
            return;

        if (!DataRecord.IsNew)
            return;

        if (null == DataRecord.BusinessObject)
            return;

        if (null == DataRecord.Card)
            return;

        IUIContainerContext containerContext = Context as IUIContainerContext;
        if (containerContext == null) return;

        try
        {
            containerContext.ResetContainer();
            containerContext.ResetContainerStatus = ContextResetStatus.ForceReset;

            IList<IUIReceivePaymentEventLine> linesWithAmounts = GetLinesWithAmounts();
            DataRecord.RefreshLines(linesWithAmounts);
        }
        finally
        {
            containerContext.ResetContainer();
            containerContext.ResetContainerStatus = ContextResetStatus.NoReset;
        }
    }

    /// <summary>
    /// Keeps every line with a nonzero applied or discount amount in either currency, so
    /// RefreshLines can carry the user's entries over.
    /// </summary>
    public IList<IUIReceivePaymentEventLine> GetLinesWithAmounts()
    {
        return DataRecord.Lines.Where(l =>
            l.AppliedAmount != 0 || l.DiscountAmount != 0 ||
            l.AppliedAmountForeign != 0 || l.DiscountAmountForeign != 0).ToList();
    }

    /// <summary>
    /// Matches lines by SaleId and copies the applied and discount amounts of the record's currency
    /// only; lines with no match are skipped. linesWithAmounts must not be null.
    /// </summary>
    public void RestoreLinesWithAmounts(IList<IUIReceivePaymentEventLine> linesWithAmounts)
    {
        if (null != DataRecord.Lines)
        {
            linesWithAmounts.ForEach((IUIReceivePaymentEventLine lineWithAmount) =>
            {
                IUIReceivePaymentEventLine dataRecordLine = DataRecord.Lines.FirstOrDefault(
                    l => l.SaleId == lineWithAmount.SaleId);

                if (null == dataRecordLine)
                    return;

                if (!IsDataRecordForeignCurrency)
                {
                    dataRecordLine.AppliedAmount = lineWithAmount.AppliedAmount;
                    dataRecordLine.DiscountAmount = lineWithAmount.DiscountAmount;
                }
                else
                {
                    dataRecordLine.AppliedAmountForeign = lineWithAmount.AppliedAmountForeign;
                    dataRecordLine.DiscountAmountForeign = lineWithAmount.DiscountAmountForeign;
                }
            });
        }
    }

    /// <summary>
    /// Setup subscribers of <see cref="IEnterSalesPublishEvent"/> so that when received could call RefreshLinesList
    /// </summary>
    private void SetupSubscriptions()
    {
        _subscription = UIContext.EventPublisher.GetEvent<IEnterSalesPublishEvent>()
            .Subscribe((publishEvent) =>
            {
                try
                {
                    // When the event arrives, DataRecord or its card may be unset; that exception,
                    // like any from the refresh, is caught and ignored.
                    if (publishEvent.CardId == DataRecord.Card.Id)
                    {
                        RefreshLinesList();
                    }
                }
                catch (Exception)
                {
                    return;
                }
            });
    }

    private IDisposable _subscription;

    #endregion

    /// <summary>
    /// The base is disposed first and the sales publish subscription after it, so no further
    /// refresh can run on this controller.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        _subscription.Dispose();
    }

    /// <summary>
    /// Zeroes applied amounts on the given lines in both currencies, along with the record's
    /// finance charge and amount received, before the currency is set on the record.
    /// </summary>
    public void ResetCurrency(IList<IUIReceivePaymentEventLine> lines)
    {
        if (DataRecord == null) return;

        foreach (IUIReceivePaymentEventLine line in lines)
        {
            line.AppliedAmount = 0;
            line.AppliedAmountForeign = 0;
        }

        DataRecord.FinanceCharge = 0;
        DataRecord.FinanceChargeForeign = 0;
        DataRecord.AmountReceived = 0;
        DataRecord.AmountReceivedForeign = 0;

        ModelUtils.SetCurrency(DataRecord);
    }

    public void CalculateGainOrLossAmount()
    {
        DataRecord.CalculateGainOrLossAmount(Context.DefaultAccounts, ObjectService);
    }

    /// <summary>
    /// Pairs every UIDocumentAction value with its localised text, in the order Enum.GetValues
    /// returns them.
    /// </summary>
    public List<KeyValuePair<UIDocumentAction, string>> GetReceiptMethodTypeList()
    {
        return Enum.GetValues(typeof(UIDocumentAction)).Cast<UIDocumentAction>().Select(
            (UIDocumentAction aDeliveryType) =>
                   new KeyValuePair<UIDocumentAction, string>(aDeliveryType, aDeliveryType.GetLocalisedText(ProductProfile))).ToList();
    }

    public bool ShouldShowReceiptDeliveryStatus()
    {
        return ReceiptDeliveryStatusVisibility.ShouldShow(IsOnlineFile, ComplianceRegion, Context.FeatureIsEnabledForCompany(Features.MerchantFees));
    }

    /// <summary>
    /// Takes the first cash payment event linked to this payment whose amount plus tax is positive.
    /// The fee is that sum, for example 2.50 plus 0.25 gives 2.75; with no such event it returns
    /// null.
    /// </summary>
    public MerchantFeeEvent GetMerchantFee()
    {
        var cashEvent = ObjectService.GetCashPaymentEventsByPaymentIds(new[] { DataRecord.BusinessObject.Id })
            .FirstOrDefault(i => i.Amount.Value + i.EffectiveTaxAmount.Value > 0);

        if (cashEvent != null)
        {
            return new MerchantFeeEvent
            {
                Id = cashEvent.Id,
                Amount = cashEvent.Amount.Value + cashEvent.EffectiveTaxAmount.Value
            };
        }

        return null;
    }
}
