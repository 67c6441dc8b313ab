/*
 * Runs the bank register entry screen. It keeps a filter (the selected bank account and date
 * range) and one helper object for the entry form, and the runtime type of that helper must match
 * RegisterType because most members cast it by that value. Setting RegisterType throws away the
 * current helper and builds a new one from a clone of the container's template. The helper is then
 * filled from card selections, turned into service-level helpers, events and validation results,
 * and copied into the container when saving. Reference numbers come from the account container and
 * are cached per account until a save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.API.Utilities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Banking;
using VALNEVIK.Huxley.Services.Core.Context;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Navigation;
using VALNEVIK.Huxley.UI.Decorators.Views.Banking;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.LayoutModels;
using VALNEVIK.Huxley.UI.Helpers.Validation;
using VALNEVIK.Huxley.UI.Helpers.Validation.CheckReference;
using VALNEVIK.Huxley.UI.Helpers.Validation.Table;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.ControlWrappers;
using VALNEVIK.Huxley.UI.Model.Facades.CrossCutting;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Moneys;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Utilities;
using UpgradeUtility;
using VALNEVIK.Huxley.UI.Decorators.Components.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.ApplicationServices.Audit;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Contexts;
using VALNEVIK.Huxley.UI.Model.Facades.Customisations;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Policies.Views;
using VALNEVIK.Huxley.UI.Model.ViewModels.RulesModels;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.API.Utilities.Extensions;
using VALNEVIK.Huxley.UI.Model.Facades.ValueObjects;
using VALNEVIK.Huxley.UI.Controllers.Navigation.Events;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.Services.Banking.Import;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
  /// <summary>
  /// The base class is set up for journal transactions, but the entry being edited is held in
  /// _uiBankRegisterObject; only GetValidationResults goes through the base DataRecord.
  /// </summary>
  public class BankRegisterController : BaseControllerBusinessObject<
    IIntJournalService,
    IJournalTransaction, 
    IJournalTransaction,
    UIJournalTransactionList,
    UIJournalTransaction>

  {
    public Action updateView;
    /// <summary>
    /// Built by InitialiseUIBankRegisterData from the session store. Many members read
    /// BankRegisterFilter.Account without checking the filter for null, so the filter must be set
    /// before they are used.
    /// </summary>
    private UIBankRegisterFilter _bankRegisterFilter;
    /// <summary>
    /// Holds a spend money, receive money, sale, purchase, pay bill or receive payment helper,
    /// matching RegisterType; it is null when no helper was built for the current type.
    /// </summary>
    private UIObject _uiBankRegisterObject;
    /// <summary>
    /// The reference number last read from the account container, or from the cache. It stands in
    /// for the helper's EventId in statement text when that is null, and it is copied into the
    /// container when saving.
    /// </summary>
    private string _lastEventIdRead;
    /// <summary>
    /// Payment-side reference numbers are keyed by bank account id, and receipt-side ones share the
    /// key -1. The cache is cleared in SaveChangesOnAfterSaveSuccess so the next read goes back to
    /// the account container.
    /// </summary>
    private Dictionary<int?, string> _cachedEventIds = new Dictionary<int?, string>();

    /// <summary>
    /// Hides the base Context with a cast, so the base context must implement IBankRegisterContext
    /// or every use throws InvalidCastException.
    /// </summary>
    private new IBankRegisterContext Context => (IBankRegisterContext) base.Context;
    public bool IsInRecurringMode { get; set; }
    private bool _isDirty;
    /// <summary>
    /// A plain flag; the RegisterType setter writes the backing field directly, so changing the
    /// register type resets it without going through this setter.
    /// </summary>
    public bool IsDirty
    {
      get { return _isDirty; }
      set
      {
        _isDirty = value;
      }
    }

    public DateTime? LastTransactionDate { get; set; }
    public DateTime? FirstTransactionDate { get; set; }

    private IEnumerable<IBankFeedAccount> _bankFeedConnectedAccounts;

    /// <summary>
    /// Loaded lazily on first read. The feed service is called once per controller, but the Where
    /// filter returned by GetBankFeedConnectedAccounts is evaluated again on each enumeration.
    /// </summary>
    public IEnumerable<IBankFeedAccount> BankFeedConnectedAccounts
    { 
      get
      {
        // An empty result is still a non-null sequence, so a controller with no connected feeds
        // also caches and does not call the service again.
        if (_bankFeedConnectedAccounts == null)
        {
          _bankFeedConnectedAccounts = GetBankFeedConnectedAccounts();
        }

        return _bankFeedConnectedAccounts;
      }
    }

    public bool IsBankAccountUnconnected
    {
      get
      {
        // True only when an account is selected, no connected feed account has its id, and the
        // licence has both a data file GUID and a serial number. For example, if account 12 is
        // selected, feeds exist only for account 7, and the licence is complete, the result is
        // true. Clearing the serial number makes it false whatever the feeds are.
        return BankRegisterFilter.Account != null
          && BankFeedConnectedAccounts.All(account => account.AccountId != BankRegisterFilter.Account.Id)
          && !string.IsNullOrWhiteSpace(Context.CompanyLicence.DataFileGuid?.ToString() ?? string.Empty)
          && !string.IsNullOrWhiteSpace(Context.CompanyLicence.SerialNumber ?? string.Empty);
      }
    }

    public bool IsShowConnectBankFeed
    {
      get
      {
        // Currently the same test as IsBankAccountUnconnected, so the connect prompt is shown
        // exactly when the selected account has no active feed.
        return IsBankAccountUnconnected;
      }
    }
    
    public BankRegisterController()
    {
      _isDirty = false;
    }

    /// <summary>
    /// Builds a cash payment event for a recurring schedule entry. It resolves the schedule's
    /// ActionId to a create-from-template action, reads that action's TemplateId, loads the
    /// template, and asks the template service to create the event.
    /// </summary>
    public ICashPaymentEvent CreateCashPaymentEventFromScheduleList(IScheduleList scheduleList)
    {
      var al = Context.CreateService<ICreateFromTemplateActionService>(false).GetItemById(scheduleList.ActionId);
      var ets = Context.CreateService<ICashPaymentEventTemplateService>(false);
      var fs = ets.GetItemById(al.TemplateId);
      ICashPaymentEvent cashPaymentEvent = null;
      if (fs != null)
      {
          cashPaymentEvent = ets.CreateEventFromTemplate(fs);
          // A DateOccurred of DateTime.MinValue means the template supplied no date, so the
          // client's current day is used instead.
          if (cashPaymentEvent.DateOccurred == DateTime.MinValue)
          {
            cashPaymentEvent.DateOccurred = DateUtility.TodayForClient();
          }
      }
    
      // Reached when the template lookup returned null. It is reported as a missing recurring
      // transaction rather than returning null to the caller.
      if (cashPaymentEvent == null)
      {
        throw new HuxleyUIException(UIExceptionCode.RecurringTransactionNotFound);  
      }
    
      return cashPaymentEvent;
    }

    /// <summary>
    /// Only accounts whose RegistrationStatus exactly equals one of the three strings below count
    /// as connected. The comparison is ordinal and case-sensitive, so a status such as "Active" in
    /// a different case is excluded.
    /// </summary>
    private IEnumerable<IBankFeedAccount> GetBankFeedConnectedAccounts()
    {
      var bankFeedService = Context.CreateService<IBankFeedAccountService>(false);
      var bankFeedAccounts = bankFeedService.GetBankFeedAccounts();

      return bankFeedAccounts.Where(account => account.RegistrationStatus == "ACTIVE"
        || account.RegistrationStatus == "Bank Feed Ready"
        || account.RegistrationStatus == "Active - Awaiting Transactions");
    }

    /// <summary>
    /// The receipt counterpart of CreateCashPaymentEventFromScheduleList, with the same lookup
    /// chain, the same default date when the template has none, and the same exception when the
    /// template is not found.
    /// </summary>
    public ICashReceiptEvent CreateCashReceiptEventFromScheduleList(IScheduleList scheduleList)
    {
      var al = Context.CreateService<ICreateFromTemplateActionService>(false).GetItemById(scheduleList.ActionId);
      var ets = Context.CreateService<ICashReceiptEventTemplateService>(false);
      var fs = ets.GetItemById(al.TemplateId);
      ICashReceiptEvent cashReceiptEvent = null;
      if (fs != null)
      {
        cashReceiptEvent = ets.CreateEventFromTemplate(fs);
        if (cashReceiptEvent.DateOccurred == DateTime.MinValue)
        {
          cashReceiptEvent.DateOccurred = DateUtility.TodayForClient();
        }
      }
    
      if (cashReceiptEvent == null)
      {
        throw new HuxleyUIException(UIExceptionCode.RecurringTransactionNotFound);
      }
    
      return cashReceiptEvent;
    }


    public void StoreRecurringItemForLoading(ICashPaymentEvent item)
    {
      ResetData();
    }

    /// <summary>
    /// Validates the current BankRegisterObject after converting it to its service-level helper.
    /// Only SpendMoney and ReceiveMoney are checked; every other register type returns an empty
    /// list.
    /// </summary>
    public List<IValidationResult> ValidateHelperObject(UIObject helperObject)
    {
      List<IValidationResult> results = new List<IValidationResult>();
      
      // The cast inside each case relies on BankRegisterObject having the helper type that matches
      // RegisterType; a mismatch throws InvalidCastException.
      switch (RegisterType)
      {
        case BankRegisterType.SpendMoney:
          results.AddRange(SpendMoneyHelperService.Validate(CreateISpendMoneyHelperObject((UISpendMoneyHelperObject)BankRegisterObject)));
          break;

        case BankRegisterType.ReceiveMoney:
          results.AddRange(ReceiveMoneyHelperService.Validate(CreateIReceiveMoneyHelperObject((UIReceiveMoneyHelperObject)BankRegisterObject)));
          break;
      }
      
      return results;
    }

    /// <summary>
    /// Runs the context's recurring-template checks on the current helper instead of the normal
    /// helper validation. As in ValidateHelperObject, types other than SpendMoney and ReceiveMoney
    /// yield an empty list.
    /// </summary>
    public List<IValidationResult> GetTemplateValidationResults()
    {
      var results = new List<IValidationResult>();

      switch (RegisterType)
      {
        case BankRegisterType.SpendMoney:
          results.AddRange(Context.ValidateBankRegisterSpendMoneyRecurringTemplate(CreateISpendMoneyHelperObject((UISpendMoneyHelperObject)BankRegisterObject)));
          break;

        case BankRegisterType.ReceiveMoney:
          results.AddRange(Context.ValidateBankRegisterReceiveMoneyRecurringTemplate(CreateIReceiveMoneyHelperObject((UIReceiveMoneyHelperObject)BankRegisterObject)));
          break;
      }

      return results;
    }

    /// <summary>
    /// Converts in two steps: UI helper to service helper through CreateISpendMoneyHelperObject, so
    /// the filter account and statement text are filled in, and then service helper to event.
    /// </summary>
    public ICashPaymentEvent ConvertSpendMoneyHelperToCashPaymentEvent(UISpendMoneyHelperObject spendMoneyHelperObject)
    {
      var spendMoneyHelper = CreateISpendMoneyHelperObject(spendMoneyHelperObject);
    
      return SpendMoneyHelperService.ConvertHelperToEvent(spendMoneyHelper);
    }
    
    public ICashReceiptEvent ConvertReceiveMoneyHelperToCashReceiptEvent(UIReceiveMoneyHelperObject receiveMoneyHelperObject)
    {
      var receiveMoneyHelper = CreateIReceiveMoneyHelperObject(receiveMoneyHelperObject);
    
      return ReceiveMoneyHelperService.ConvertHelperToEvent(receiveMoneyHelper);
    }
    
    /// <summary>
    /// The reverse path: the event is turned into a service helper, and
    /// CreateUISpendMoneyHelperObject then looks up the job, accounts and tax code it refers to.
    /// </summary>
    public UISpendMoneyHelperObject ConvertCashPaymentEventToSpendMoneyHelper(ICashPaymentEvent cashPaymentEvent)
    {
      var spendMoneyHelper = SpendMoneyHelperService.ConvertEventToHelper(cashPaymentEvent);
    
      return CreateUISpendMoneyHelperObject(spendMoneyHelper);
    }
    
    public UIReceiveMoneyHelperObject ConvertCashReceiptEventToReceiveMoneyHelper(ICashReceiptEvent cashReceiptEvent)
    {
      var receiveMoneyHelper = ReceiveMoneyHelperService.ConvertEventToHelper(cashReceiptEvent);
    
      return CreateUIReceiveMoneyHelperObject(receiveMoneyHelper);
    }
    
    /// <summary>
    /// Creates the view, then sets the context's reset status to Account before fetching the
    /// container object, so that first fetch runs under that status.
    /// </summary>
    protected override void OnAfterInitializedController()
    {
      _presentationController = new BankRegisterControllerView(this);
      Context.ResetContainerStatus = ContextResetStatus.Account;
      Context.GetContainerObject();
    }

    public BankRegisterControllerView ViewController => (BankRegisterControllerView)_presentationController;
    
    /// <summary>
    /// Does nothing until the view reports its data view as loaded, so this is harmless to call
    /// before the view is shown.
    /// </summary>
    public void RefreshSummaryList()
    {
      if (ViewController.IsDataViewLoaded)
      {
        ViewController.RefreshDataView();
      }
    }

    /// <summary>
    /// False when company preferences are not available.
    /// </summary>
    public bool WarnTransNoJobAssigned => CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned;

    public int? DefaultElectronicAccountId
    {
      get
      {
        // Takes the first DefaultElectronicAccount setting if several exist, and returns null when
        // there is none.
        var acc = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DefaultElectronicAccount);
        return acc == null ? (int?)null : acc.AccountId;
      }
    }

    public int? DefaultPayBillAccountId
    {
      get
      {
        // SingleOrDefault throws InvalidOperationException if more than one PayBill setting is
        // present, unlike the FirstOrDefault used for the electronic account.
        var defaultPayBillAccountSetting = Context.DefaultAccounts.SingleOrDefault(x => x.SettingType == DefaultAccountSettingType.PayBill);

        if (defaultPayBillAccountSetting != null)
        {
          return defaultPayBillAccountSetting.AccountId;
        }
        
        return null;
      }
    }

    public BankRegisterType RegisterType
    {
      // The value lives in the context, so it stays the same across calls and is only updated at
      // the end of the setter.
      get => Context.RegisterType;
      set
      {
        // Every value is rebuilt, including assigning the current type again, which is how
        // ResetInputs clears the form.
        string evIdToSave = null;
        _uiBankRegisterObject = null;
        _isDirty = false;
        // The template helpers come from the container and are cloned below, so edits to the form
        // are made on the clone rather than on the container's own template object.
        var container = Context.GetContainerObject();
        switch (value)
        {
          case BankRegisterType.SpendMoney:
            _uiBankRegisterObject = ConstructUIModel<ISpendMoneyHelperObject, UISpendMoneyHelperObject>((ISpendMoneyHelperObject)container.NewSpendMoneyHelperObject.Clone());
            // ConstructUIModel can return null; in that case the field stays null and the later
            // steps for this type are skipped.
            if (_uiBankRegisterObject != null)
            {
              SetupUIModel((IUIObject)_uiBankRegisterObject);
              _uiBankRegisterObject.SetValidator(SpendMoneyHelperService);
              ((UISpendMoneyHelperObject)_uiBankRegisterObject).BusinessObject.DateOccurred = DateUtility.NowForClient();
              ((UISpendMoneyHelperObject)_uiBankRegisterObject).BusinessObject.EventId = evIdToSave;
              // The new entry posts against the account currently chosen in the filter, if there
              // is one; otherwise the template's account is kept.
              if (BankRegisterFilter != null && BankRegisterFilter.Account != null)
              {
                ((UISpendMoneyHelperObject)_uiBankRegisterObject).BusinessObject.EventAccountId = BankRegisterFilter.Account.Id;
              }
            }
            break;
          case BankRegisterType.ReceiveMoney:
            _uiBankRegisterObject = ConstructUIModel<IReceiveMoneyHelperObject, UIReceiveMoneyHelperObject>((IReceiveMoneyHelperObject)container.NewReceiveMoneyHelperObject.Clone());
            if (_uiBankRegisterObject != null)
            {
              SetupUIModel((IUIObject)_uiBankRegisterObject);
              _uiBankRegisterObject.SetValidator(ReceiveMoneyHelperService);
              ((UIReceiveMoneyHelperObject)_uiBankRegisterObject).BusinessObject.DateOccurred = DateUtility.NowForClient();
              ((UIReceiveMoneyHelperObject)_uiBankRegisterObject).BusinessObject.EventId = evIdToSave;

              if (BankRegisterFilter != null && BankRegisterFilter.Account != null)
              {
                ((UIReceiveMoneyHelperObject)_uiBankRegisterObject).BusinessObject.EventAccountId = BankRegisterFilter.Account.Id;
              }
            }
            break;
          case BankRegisterType.Sale:
            _uiBankRegisterObject = ConstructUIModel<ISaleHelperObject, UISaleHelperObject>((ISaleHelperObject)container.NewSaleHelperObject.Clone());
            if (_uiBankRegisterObject != null)
            {
              SetupUIModel((IUIObject)_uiBankRegisterObject);
              _uiBankRegisterObject.SetValidator(SaleHelperService);
              ((UISaleHelperObject)_uiBankRegisterObject).BusinessObject.DateOccurred = DateUtility.NowForClient();
              ((UISaleHelperObject)_uiBankRegisterObject).BusinessObject.EventId = evIdToSave;
              if (BankRegisterFilter != null && BankRegisterFilter.Account != null)
              {
                ((UISaleHelperObject)_uiBankRegisterObject).BusinessObject.EventAccountId = BankRegisterFilter.Account.Id;
              }
            }
            break;
          case BankRegisterType.Purchase:
            _uiBankRegisterObject = ConstructUIModel<IPurchaseHelperObject, UIPurchaseHelperObject>((IPurchaseHelperObject)container.NewPurchaseHelperObject.Clone());
            if (_uiBankRegisterObject != null)
            {
              SetupUIModel((IUIObject)_uiBankRegisterObject);
              _uiBankRegisterObject.SetValidator(PurchaseHelperService);
              ((UIPurchaseHelperObject)_uiBankRegisterObject).BusinessObject.DateOccurred = DateUtility.NowForClient();
              ((UIPurchaseHelperObject)_uiBankRegisterObject).BusinessObject.EventId = evIdToSave;
              if (BankRegisterFilter != null && BankRegisterFilter.Account != null)
              {
                ((UIPurchaseHelperObject)_uiBankRegisterObject).BusinessObject.EventAccountId = BankRegisterFilter.Account.Id;
              }
            }
            break;
          case BankRegisterType.PayBill:
            // No helper is built for PayBill, ReceivePayment or any other value, so
            // _uiBankRegisterObject stays null for them and members such as SetDefaultChequeNo_ID
            // return early.
            break;
        }
        _isDirty = false;
        // The context is updated last, so while the helper is being built, anything that reads
        // RegisterType still sees the previous type.
        Context.RegisterType = value;
      }
    }

    public UIBankRegisterFilter BankRegisterFilter
    {
      get => _bankRegisterFilter;
      set => _bankRegisterFilter = value;
    }

    /// <summary>
    /// Decides whether a running balance can be shown for the filter's FromDate. It is false if the
    /// date is before the conversion date, falls in a fiscal year earlier than the current one, or
    /// is before the purge date.
    /// </summary>
    public bool RunningBalanceAvailable
    {
      get
      {
        var ap = Context.AccountingProperties;
        var fromDate = new DateTime?(BankRegisterFilter.FromDate);
        int fyEnding;
        int periodEnding;
        // Works out the fiscal year that contains FromDate from the last fiscal month and the
        // current fiscal year. For example, a FromDate in the year before CurrentFiscalYear gives
        // an fyEnding lower than CurrentFiscalYear, so the method returns false.
        DateUtility.GetFinancialYearAndPeriod(fromDate, false, ap.LastFiscalMonth, ap.CurrentFiscalYear, out fyEnding, out periodEnding);
        if (fromDate.Value < ap.ConvertDate || fyEnding < ap.CurrentFiscalYear || fromDate < CompanySettings.PurgeDate)
          return false;
        return true;
      }
    }
    
    /// <summary>
    /// Assigning null stores null and leaves RegisterType alone. Otherwise the runtime type selects
    /// the RegisterType to assign, and an unrecognised type leaves RegisterType as it was.
    /// </summary>
    public UIObject BankRegisterObject
    {
      get => _uiBankRegisterObject;
      set
      {
        _uiBankRegisterObject = value;
        if (_uiBankRegisterObject == null)
          return;
        if (_uiBankRegisterObject is UISpendMoneyHelperObject)
        {
          RegisterType = BankRegisterType.SpendMoney;
          return;
        }
        if (_uiBankRegisterObject is UIReceiveMoneyHelperObject)
        {
          RegisterType = BankRegisterType.ReceiveMoney;
          return;
        }
        if (_uiBankRegisterObject is UIPayBillHelperObject)
        {
          RegisterType = BankRegisterType.PayBill;
          return;
        }
        if (_uiBankRegisterObject is UISaleHelperObject)
        {
          RegisterType = BankRegisterType.Sale;
          return;
        }
        if (_uiBankRegisterObject is UIReceivePaymentHelperObject)
        {
          RegisterType = BankRegisterType.ReceivePayment;
          return;
        }
        if (_uiBankRegisterObject is UIPurchaseHelperObject)
        {
          RegisterType = BankRegisterType.Purchase;
        }
      }
    }

    /// <summary>
    /// Pay bill and receive payment helpers carry no job, and a null or unrecognised helper also
    /// gives null.
    /// </summary>
    public UIJob Job
    {
      get
      {
        if (_uiBankRegisterObject is UISpendMoneyHelperObject)
          return (_uiBankRegisterObject as UISpendMoneyHelperObject).Job;
        if (_uiBankRegisterObject is UIReceiveMoneyHelperObject)
          return (_uiBankRegisterObject as UIReceiveMoneyHelperObject).Job;
        if (_uiBankRegisterObject is UIPayBillHelperObject)
          return null;
        if (_uiBankRegisterObject is UISaleHelperObject)
          return (_uiBankRegisterObject as UISaleHelperObject).Job;
        if (_uiBankRegisterObject is UIReceivePaymentHelperObject)
          return null;
        if (_uiBankRegisterObject is UIPurchaseHelperObject)
          return (_uiBankRegisterObject as UIPurchaseHelperObject).Job;
        return null;
      }
    }

    public DateTime? LastReconciledDate
    {
      get
      {
        // Null when no account is selected or the account has no loaded business object; a null
        // filter still throws.
        return BankRegisterFilter.Account != null && BankRegisterFilter.Account.BusinessObject != null ? BankRegisterFilter.Account.BusinessObject.LastReconcileDate : null;
      }
    }

    public bool ChangeableTransactions => CompanyPreferences != null && CompanyPreferences.ChangeableTransactions;

    public decimal GetSupplierCreditAmount()
    {
      return decimal.Zero;
    }

    public decimal GetCustomerCreditAmount()
    {
      return decimal.Zero;
    }

    /// <summary>
    /// Guards only against a null Context before reading UserPreferences.
    /// </summary>
    public bool CreditWarnOnCustomerPayments => Context != null && UserPreferences.WarnIfCustomerHasOutstandingCredit;

    /// <summary>
    /// Returns the tax code linked to an account, loaded through the tax code service. A null
    /// account or an account with no TaxCodeId gives null.
    /// </summary>
    public UITaxCode GetDefaultTaxCode(UIAccount a)
    {
      if (a == null)
        return null;
      var uiaBs = Context.CreateService<ITaxCodeService>(false);
      if (uiaBs != null && a.BusinessObject.TaxCodeId.HasValue)
        return new UITaxCode(uiaBs.GetItemById(a.BusinessObject.TaxCodeId.Value));
      return null;
    }

    /// <summary>
    /// First searches the container's checking account list for a visible, non-header bank or
    /// credit card account in local currency. If nothing matches, it falls back to an
    /// AccountLookupController with a similar filter based on inactive, checking and credit flags.
    /// </summary>
    public UIAccount GetDefaultAccount(int? accountId)
    {
      UIAccount uiAccount = null;
      var checkingAccount = (Context.GetContainerObject().CheckingAccountList.Where(account =>
      {
        if (account.IsVisible && ! account.IsHeader)
        {
          if (account.SubType == SubAccountType.Bank || account.SubType == SubAccountType.CreditCard)
            return ((account.Id == accountId.GetValueOrDefault() && accountId.HasValue) || !accountId.HasValue)
              && !account.ForeignCurrencyId.HasValue;
        }
        return false;
      })).FirstOrDefault();
      if (checkingAccount != null)
      {
        uiAccount = ConstructUIModel<IAccount, UIAccount>(checkingAccount);
        SetupUIModel(uiAccount);
      }
      else
      {
        // The lookup controller is disposed when the block ends; its result is a UI account that
        // remains valid after disposal.
        using (var lookupController = ConstructController<AccountLookupController>())
        {
          if (lookupController != null)
          {
            uiAccount = lookupController.GetDefaultAccount(account => !account.IsInactiveAccount
                                                                  && (account.IsCheckingAccount || account.IsCredit) 
                                                                  && ((account.Id == accountId.GetValueOrDefault() && accountId.HasValue) || !accountId.HasValue)
                                                                  && !account.ForeignCurrencyId.HasValue);
          }
        }
      }
      return uiAccount;
    }

    public void UpdateAccountContainerById(int accountId)
    {
      Context.UpdateAccountContainerById(accountId);
    }

    /// <summary>
    /// Hands the import to a ReconcileAccountsController whose header is built for the filter's
    /// account. The controller fills importResult through the ref parameter and is disposed on
    /// return, so the filter must have an Account first.
    /// </summary>
    public IEnumerable<UIBankStatementLine> ImportStatement(string fileName, ref IEnumerable<IStatementImportResult> importResult)
    {
      using (var rac = ConstructController<ReconcileAccountsController>())
      {
        rac.ReconcileAccountHeader = new UIReconcileAccountsHeader(BankRegisterFilter.Account, Context);
        return rac.ImportStatement(fileName, ref importResult);
      }
    }

    /// <summary>
    /// Formats the card's balance with "C2", which uses the current culture's currency format; for
    /// example, 1234.5 becomes "$1,234.50" under en-US. A null card gives the label followed by an
    /// empty amount.
    /// </summary>
    public string GetBalanceText(UICard c)
    {
      string txt;
      if (c != null)
        txt = c.CurrentBalance.Value.ToString("C2");
      else
        txt = string.Empty;
      return Languages.BankRegister_AccountLabel_ARBalance + ": " + txt;
    }

    /// <summary>
    /// Pre-fills the current helper after a card is picked. The card is reloaded by id, then,
    /// depending on RegisterType, the memo, the line or event account and the tax code are taken
    /// from a customer's selling details or a supplier's buying details. Register types not listed
    /// return without changes.
    /// </summary>
    public void SetUIDisplayOnCardSelection(UICard cardSelected)
    {
      // The selected card is loaded again through the card service, so the values come from stored
      // card data rather than from the lookup entry.
      var uiCard      = new UICard(Context.CreateService<IIntCardService>(false).GetItemById(cardSelected.Id));
      var defaultCard = uiCard.BusinessObject;

      switch (RegisterType)
      {
        case BankRegisterType.SpendMoney:
          if (uiCard != null)
          {
            var spendMoney = (UISpendMoneyHelperObject) BankRegisterObject;
            var shouldUseDefaultTaxCode = true;
            // Set to true before the fields are written and back to false at the end of this case.
            spendMoney.SuppressUIPropertyChanged = true;
            spendMoney.Memo = uiCard.DefaultNameOnBankCard;
            // Memo starts as the card's default bank name. A customer or supplier memo then
            // replaces it only when that memo is non-empty and the card is not marked as an
            // individual.
            if (uiCard.Type == CardType.Customer)
            {
              if (((ICustomer) defaultCard).SellingDetails != null)
              {
                var sCard = ConstructUIModel<ICustomer, UICustomer>(defaultCard as ICustomer);
                SetupUIModel(sCard);
                spendMoney.Memo = uiCard.DefaultNameOnBankCard;
                
                if (!string.IsNullOrEmpty(sCard.SellingDetails.Memo) && !sCard.IsIndividual)
                {
                  spendMoney.Memo = sCard.SellingDetails.Memo;
                }
                spendMoney.LineAccount = spendMoney.LineAccount == null && sCard.SellingDetails.IncomeAccount != null
                  ? sCard.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount
                  : null;
                SetupUIModel(sCard.SellingDetails);
                if (sCard.SellingDetails.UseCustomerTaxCode && spendMoney.LineAccount != null)
                {
                  spendMoney.TaxCode = sCard.SellingDetails.TaxCode;
                  shouldUseDefaultTaxCode = false;
                }
              }
            }
            else if (uiCard.Type == CardType.Supplier)
            {
              if (((ISupplier) defaultCard).BuyingDetails != null)
              {
                var pCard = ConstructUIModel<ISupplier, UISupplier>(defaultCard as ISupplier);
                SetupUIModel(pCard);
                spendMoney.Memo = uiCard.DefaultNameOnBankCard;
                // Supplier statement text uses the first bank detail line when present. Otherwise
                // it is the auto statement text followed by the helper's EventId, or
                // _lastEventIdRead when EventId is null.
                if (!string.IsNullOrEmpty(pCard.PaymentDetails.BankDetails.Detail1))
                {
                  spendMoney.BusinessObject.Text01 = pCard.PaymentDetails.BankDetails.Detail1;
                }
                else
                {
                  spendMoney.BusinessObject.Text01 = Languages.SpendMoney_AutoStatementText + " " + (spendMoney.BusinessObject.EventId == null ? _lastEventIdRead : spendMoney.BusinessObject.EventId);
                }
                if (!string.IsNullOrEmpty(pCard.BuyingDetails.Memo) && !pCard.IsIndividual)
                {
                  spendMoney.Memo = pCard.BuyingDetails.Memo;
                }
                SetupUIModel(pCard.BuyingDetails);
                spendMoney.LineAccount = pCard.BuyingDetails.ExpenseAccount;
                // The card's own tax code is used only when the card asks for it and a line
                // account was set. For example, a supplier with UseSupplierTaxCode but no expense
                // account falls through to the default step below.
                if (pCard.BuyingDetails.UseSupplierTaxCode && spendMoney.LineAccount != null)
                {
                  spendMoney.TaxCode = pCard.BuyingDetails.TaxCode;
                  shouldUseDefaultTaxCode = false;
                }
              }
            }
            // Falls back to the tax code linked to the line account, so an entry with a line
            // account always gets some tax code for spend money.
            if (shouldUseDefaultTaxCode && spendMoney.LineAccount != null)
            {
              spendMoney.TaxCode = spendMoney.LineAccount.LinkedTaxCode;   
            }
            spendMoney.SuppressUIPropertyChanged = false;
          }
          break;
        case BankRegisterType.ReceiveMoney:
          if (uiCard != null)
          {
            var receiveMoney = (UIReceiveMoneyHelperObject) BankRegisterObject;
            // Receive money follows the spend money pattern but sets the tax code from the card
            // whenever the card asks for it, with no line-account condition and no fallback to the
            // account's linked code.
            receiveMoney.SuppressUIPropertyChanged = true;
            receiveMoney.Memo = uiCard.DefaultNameOnBankCard;
            if (uiCard.Type == CardType.Customer)
            {
              if (((ICustomer) defaultCard).SellingDetails != null)
              {
                var sCard = ConstructUIModel<ICustomer, UICustomer>(defaultCard as ICustomer);
                SetupUIModel(sCard);
                if (!string.IsNullOrEmpty(sCard.SellingDetails.Memo) && !sCard.IsIndividual)
                {
                  receiveMoney.Memo = sCard.SellingDetails.Memo;
                }
                receiveMoney.LineAccount = sCard.SellingDetails.IncomeAccount != null
                  ? sCard.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount
                  : null;
                SetupUIModel(sCard.SellingDetails);
                if (sCard.SellingDetails.UseCustomerTaxCode)
                {
                  receiveMoney.TaxCode = sCard.SellingDetails.TaxCode;
                }
              }
            }
            else if (uiCard.Type == CardType.Supplier)
            {
              if (((ISupplier) defaultCard).BuyingDetails != null)
              {
                var pCard = ConstructUIModel<ISupplier, UISupplier>(defaultCard as ISupplier);
                SetupUIModel(pCard);
                if (!string.IsNullOrEmpty(pCard.BuyingDetails.Memo) && !pCard.IsIndividual)
                {
                  receiveMoney.Memo = pCard.BuyingDetails.Memo;
                }
                receiveMoney.LineAccount = pCard.BuyingDetails.ExpenseAccount;
                SetupUIModel(pCard.BuyingDetails);
                if (pCard.BuyingDetails.UseSupplierTaxCode)
                {
                  receiveMoney.TaxCode = pCard.BuyingDetails.TaxCode;
                }
              }
            }
            receiveMoney.SuppressUIPropertyChanged = false;
          }
          break;
        case BankRegisterType.Sale:
          if (uiCard != null)
          {
            var sale = (UISaleHelperObject) BankRegisterObject;
            if (uiCard.Type == CardType.Customer)
            {
              if (((ICustomer) defaultCard).SellingDetails != null)
              {
                var sCard = ConstructUIModel<ICustomer, UICustomer>(defaultCard as ICustomer);
                SetupUIModel(sCard);
                // Sale memos are built from a resource prefix and the card's default bank name;
                // customer memos on the card are not used here.
                sale.Memo = Languages.BankRegister_Sale_MemoText + " " + uiCard.DefaultNameOnBankCard;
                sale.LineAccount = sCard.SellingDetails.IncomeAccount != null
                  ? sCard.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount
                  : null;
                SetupUIModel(sCard.SellingDetails);
                // Uses the customer's tax code when that is enabled, otherwise the income
                // account's linked tax code when an income account was found.
                if (sCard.SellingDetails.UseCustomerTaxCode)
                {
                  sale.TaxCode = sCard.SellingDetails.TaxCode;
                }
                else if (sale.LineAccount != null)
                {
                  sale.TaxCode = sale.LineAccount.LinkedTaxCode;
                }
              }
            }
            else if (uiCard.Type == CardType.Supplier)
            {
              if (((ISupplier) defaultCard).BuyingDetails != null)
              {
                var pCard = ConstructUIModel<ISupplier, UISupplier>(defaultCard as ISupplier);
                SetupUIModel(pCard);
                if (!string.IsNullOrEmpty(pCard.BuyingDetails.Memo))
                {
                  sale.Memo = pCard.BuyingDetails.Memo;
                }
                sale.LineAccount = pCard.BuyingDetails.ExpenseAccount;
                SetupUIModel(pCard.BuyingDetails);
                if (pCard.BuyingDetails.UseSupplierTaxCode)
                {
                  sale.TaxCode = pCard.BuyingDetails.TaxCode;
                }
              }
            }
          }
          break;
        case BankRegisterType.ReceivePayment:
          if (uiCard != null)
          {
            // Receive payment and pay bill set EventAccount rather than LineAccount, and otherwise
            // follow the same customer and supplier lookups.
            var receivePayment = (UIReceivePaymentHelperObject) BankRegisterObject;
            receivePayment.Memo = Languages.BankRegister_Purchase_MemoText + " " + uiCard.DefaultNameOnBankCard;
            if (uiCard.Type == CardType.Customer)
            {
              if (((ICustomer) defaultCard).SellingDetails != null)
              {
                var sCard = ConstructUIModel<ICustomer, UICustomer>(defaultCard as ICustomer);
                SetupUIModel(sCard);
                SetupUIModel(sCard.SellingDetails);
                if (!string.IsNullOrEmpty(sCard.SellingDetails.Memo) && !sCard.IsIndividual)
                {
                  receivePayment.Memo = sCard.SellingDetails.Memo;
                }
                receivePayment.EventAccount = sCard.SellingDetails.IncomeAccount != null
                  ? sCard.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount
                  : null;
                if (sCard.SellingDetails.UseCustomerTaxCode)
                {
                  receivePayment.TaxCode = sCard.SellingDetails.TaxCode;
                }
              }
            }
            else if (uiCard.Type == CardType.Supplier)
            {
              if (((ISupplier) defaultCard).BuyingDetails != null)
              {
                var pCard = ConstructUIModel<ISupplier, UISupplier>(defaultCard as ISupplier);
                SetupUIModel(pCard);
                SetupUIModel(pCard.BuyingDetails);
                receivePayment.EventAccount = pCard.BuyingDetails.ExpenseAccount != null ? pCard.BuyingDetails.ExpenseAccount : null;
                if (!string.IsNullOrEmpty(pCard.BuyingDetails.Memo) && !pCard.IsIndividual)
                {
                  receivePayment.Memo = pCard.BuyingDetails.Memo;
                }
                if (pCard.BuyingDetails.UseSupplierTaxCode)
                {
                  receivePayment.TaxCode = pCard.BuyingDetails.TaxCode;
                }
              }
            }
          }
          break;
        case BankRegisterType.PayBill:
          if (uiCard != null)
          {
            var payBill = (UIPayBillHelperObject) BankRegisterObject;
            // The pay bill memo is set from a resource prefix and the card name, and card memos
            // are not applied in this branch.
            payBill.Memo = Languages.BankRegister_Payment_MemoText + " " + uiCard.DefaultNameOnBankCard;
            if (uiCard.Type == CardType.Customer)
            {
              if (((ICustomer) defaultCard).SellingDetails != null)
              {
                var sCard = ConstructUIModel<ICustomer, UICustomer>(defaultCard as ICustomer);
                SetupUIModel(sCard);
                SetupUIModel(sCard.SellingDetails);
                payBill.EventAccount = sCard.SellingDetails.IncomeAccount != null
                  ? sCard.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount
                  : null;
                if (sCard.SellingDetails.UseCustomerTaxCode)
                {
                  payBill.TaxCode = sCard.SellingDetails.TaxCode;
                }
              }
            }
            else if (uiCard.Type == CardType.Supplier)
            {
              if (((ISupplier) defaultCard).BuyingDetails != null)
              {
                var pCard = ConstructUIModel<ISupplier, UISupplier>(defaultCard as ISupplier);
                SetupUIModel(pCard);
                SetupUIModel(pCard.BuyingDetails);
                payBill.EventAccount = pCard.BuyingDetails.ExpenseAccount;
                if (pCard.BuyingDetails.UseSupplierTaxCode)
                {
                  payBill.TaxCode = pCard.BuyingDetails.TaxCode;
                }
              }
            }
          }
          break;
        case BankRegisterType.Purchase:
          if (uiCard != null)
          {
            // Purchase takes the line account and tax code from the card in the same way as the
            // other types; its memo is always the prefixed card name.
            var purchase = (UIPurchaseHelperObject) BankRegisterObject;
            purchase.Memo = Languages.BankRegister_Purchase_MemoText + " " + uiCard.DefaultNameOnBankCard;            
            if (uiCard.Type == CardType.Customer)
            {
              if (((ICustomer)defaultCard).SellingDetails != null)
              {
                var sCard = ConstructUIModel<ICustomer, UICustomer>(defaultCard as ICustomer);
                SetupUIModel(sCard);
                SetupUIModel(sCard.SellingDetails);
                purchase.LineAccount = sCard.SellingDetails.IncomeAccount != null
                  ? sCard.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount
                  : null;
                if (sCard.SellingDetails.UseCustomerTaxCode)
                {
                  purchase.TaxCode = sCard.SellingDetails.TaxCode;
                }
              }
            }
            else if (uiCard.Type == CardType.Supplier)
            {
              if (((ISupplier)defaultCard).BuyingDetails != null)
              {
                var pCard = ConstructUIModel<ISupplier, UISupplier>(defaultCard as ISupplier);
                SetupUIModel(pCard);
                SetupUIModel(pCard.BuyingDetails);
                purchase.LineAccount = pCard.BuyingDetails.ExpenseAccount;
                if (pCard.BuyingDetails.UseSupplierTaxCode)
                {
                  purchase.TaxCode = pCard.BuyingDetails.TaxCode;
                }
              }
            }
          }
          break;
        default:
          return;
      }
    }

    /// <summary>
    /// Creates a new filter from the session store and chooses the starting account. The order of
    /// preference is the accountId argument, then the session's default electronic account, then
    /// the filter's last used account.
    /// </summary>
    public void InitialiseUIBankRegisterData(int? accountId)
    {
      _bankRegisterFilter = new UIBankRegisterFilter(SessionStore);
      var preferredAccount = SessionStore.GetInt(StoreKeys.DefaultElectronicAccountIdWithLicence);

      int? currentAccount = null;

      if (accountId.HasValue)
      {
        currentAccount = accountId;
      }
      else if (preferredAccount.HasValue)
      {
        currentAccount = preferredAccount;
        // Only the session default is written back to the filter's AccountId; an explicit or
        // last-used account is applied through Account below.
        _bankRegisterFilter.AccountId = preferredAccount;
      }
      else if (_bankRegisterFilter.LastUsedAccountId.HasValue)
      {
        currentAccount = _bankRegisterFilter.LastUsedAccountId;
      }

      // The account container is loaded for the chosen id before the account itself is resolved,
      // so later reads of AccountContainer see this account.
      if (currentAccount.HasValue)
      {
        UpdateAccountContainerById(currentAccount.Value);
      }

      // When no account id was found, GetDefaultAccount(null) picks the first eligible
      // local-currency bank or credit card account.
      _bankRegisterFilter.Account = GetDefaultAccount(currentAccount);
    }

    /// <summary>
    /// Each of these service properties calls Context.CreateService on every read; nothing is
    /// cached in this controller.
    /// </summary>
    public ISpendMoneyHelperService SpendMoneyHelperService
    {
      get
      {
        return Context.CreateService<ISpendMoneyHelperService>(false);
      }
    }

    public IReceiveMoneyHelperService ReceiveMoneyHelperService
    {
      get
      {
        return Context.CreateService<IReceiveMoneyHelperService>(false);
      }
    }

    private ISaleHelperService SaleHelperService
    {
      get
      {
        return Context.CreateService<ISaleHelperService>(false);
      }
    }

    private IPayBillHelperService PayBillHelperService
    {
      get
      {
        return Context.CreateService<IPayBillHelperService>(false);
      }
    }

    private IReceivePaymentHelperService ReceivePaymentHelperService
    {
      get
      {
        return Context.CreateService<IReceivePaymentHelperService>(false);
      }
    }

    private IPurchaseHelperService PurchaseHelperService
    {
      get
      {
        return Context.CreateService<IPurchaseHelperService>(false);
      }
    }

    private IAccountService AccountService
    {
      get
      {
        return Context.CreateService<IAccountService>(false);
      }
    }
    
    private IIntCashReceiptEventService CashReceiptEventService
    {
      get
      {
        return Context.CreateService<IIntCashReceiptEventService>(false);
      }
    }

    private IIntCashPaymentEventService CashPaymentEventService
    {
      get
      {
        return Context.CreateService<IIntCashPaymentEventService>(false);
      }
    }

    private IIntSaleEventService SaleEventService
    {
      get
      {
        return Context.CreateService<IIntSaleEventService>(false);
      }
    }

    private IIntPurchaseEventService PurchaseEventService
    {
      get
      {
        return Context.CreateService<IIntPurchaseEventService>(false);
      }
    }

    private IGeneralAccountingService GeneralAccountingEventService
    {
      get
      {
        return Context.CreateService<IGeneralAccountingService>(false);
      }
    }

    private IJobService JobService
    {
      get
      {
        return Context.CreateService<IJobService>(false);
      }
    }

    private ITaxCodeService TaxCodeService
    {
      get
      {
        return Context.CreateService<ITaxCodeService>(false);
      }
    }

    /// <summary>
    /// True only for spend money and receive money in a company set up with 13 accounting periods.
    /// </summary>
    public bool IsPeriod13Allowed 
    { 
      get 
      { 
        if (((RegisterType == BankRegisterType.SpendMoney) || (RegisterType == BankRegisterType.ReceiveMoney)) && (Context.AccountingProperties.NumberPeriods == 13)) 
        { 
          return true; 
        } 
        return false; 
      } 
    }

    public void ResetInputs()
    {
      // Assigning the property to itself runs the setter, which builds a fresh helper for the same
      // type. It must run before SetDefaultChequeNo_ID, which returns early when there is no
      // helper.
      RegisterType = RegisterType;
      SetDefaultChequeNo_ID(RegisterType);
    }

    /// <summary>
    /// An entry counts as void when its amount is exactly zero; this applies only to spend money
    /// and receive money, and every other type returns false.
    /// </summary>
    public bool IsVoid()
    {
      bool isVoid = false;
      switch (RegisterType)
      {
        case BankRegisterType.SpendMoney:
          if (((UISpendMoneyHelperObject)BankRegisterObject).EventAmount == 0)
          {
            isVoid = true;
          }
          break;
        case BankRegisterType.ReceiveMoney:
          if (((UIReceiveMoneyHelperObject)BankRegisterObject).EventAmount == 0)
          {
            isVoid = true;
          }
          break;
      }
      return isVoid;
    }
    
    public IEnumerable<IUIValidationResult> GetValidationResults()
    {
      return DataRecord.FirstValidationResults();
    }

    /// <summary>
    /// Copies the current entry into the save container. Pay bill and receive payment add nothing
    /// here. The other types set the account id, the last read reference number, the helper's
    /// business object and the card name, which is empty when no card is chosen.
    /// </summary>
    protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
    {
      if (RegisterType == BankRegisterType.PayBill || RegisterType == BankRegisterType.ReceivePayment)
      {
        return;
      }

      IBankRegisterContainer c = (IBankRegisterContainer)container;
      // Requires a selected account; a null Account throws NullReferenceException here.
      c.EventAccountId = BankRegisterFilter.Account.Id;
      c.LastEventIdRead = _lastEventIdRead;

      switch (RegisterType)
      {
        case BankRegisterType.SpendMoney:
          UISpendMoneyHelperObject smho = (UISpendMoneyHelperObject)BankRegisterObject;
          c.HelperObjectToSave = smho.BusinessObject;
          c.CardName = (smho.Card == null) ? String.Empty : smho.Card.CardName;
          // Only spend money sends statement text, worked out with the same fallback as
          // CreateISpendMoneyHelperObject.
          c.StatementText = GetSpendMoneyStatementText(smho);
          break;
        case BankRegisterType.ReceiveMoney:
          UIReceiveMoneyHelperObject rmho = (UIReceiveMoneyHelperObject)BankRegisterObject;
          c.HelperObjectToSave = rmho.BusinessObject;
          c.CardName = (rmho.Card == null) ? String.Empty : rmho.Card.CardName;
          break;
        case BankRegisterType.Sale:
          UISaleHelperObject sho = (UISaleHelperObject)BankRegisterObject;
          c.HelperObjectToSave = sho.BusinessObject;
          c.SalesLineDescription = Languages.Enum_BankRegisterType_EnterSaleDescription;
          c.CardName = (sho.Card == null) ? String.Empty : sho.Card.CardName;
          break;
        case BankRegisterType.Purchase:
          UIPurchaseHelperObject pho = (UIPurchaseHelperObject)BankRegisterObject;
          c.HelperObjectToSave = pho.BusinessObject;
          c.CardName = (pho.Card == null) ? String.Empty : pho.Card.CardName;
          break;
      }
    }

    /// <summary>
    /// After a successful save the filter account is reloaded for its new balance, and the
    /// reference number cache is emptied. The next SetLastEventIdRead then reads from the account
    /// container again.
    /// </summary>
    protected override void SaveChangesOnAfterSaveSuccess()
    {
      RefreshAccountBalance();
      _cachedEventIds.Clear();
    }

    /// <summary>
    /// Builds the UI helper from a service helper by loading every id it refers to. The job and tax
    /// code are loaded only when their ids have values; the line and event accounts are always
    /// loaded when the account service exists.
    /// </summary>
    private UISpendMoneyHelperObject CreateUISpendMoneyHelperObject(ISpendMoneyHelperObject iSpendMoneyHelperObject)
    {
      var spendMoneyHelperObject = new UISpendMoneyHelperObject(iSpendMoneyHelperObject);
      spendMoneyHelperObject.DateOccurred = iSpendMoneyHelperObject.DateOccurred;
      spendMoneyHelperObject.EventId = iSpendMoneyHelperObject.EventId;
      spendMoneyHelperObject.BusinessObject.Text01 = iSpendMoneyHelperObject.Text01;

      if (JobService != null)
      {
        if (iSpendMoneyHelperObject.JobId.HasValue)
        {
          var job = new UIJob(JobService.GetItemById(iSpendMoneyHelperObject.JobId.Value));
          spendMoneyHelperObject.Job = job;
        }
      }

      spendMoneyHelperObject.Memo = iSpendMoneyHelperObject.Memo;

      if (AccountService != null)
      {
        var lineAccount = new UIAccount(AccountService.GetItemById(iSpendMoneyHelperObject.LineAccountId));
        SetupUIModel(lineAccount);
        spendMoneyHelperObject.LineAccount = lineAccount;

        var eventAccount = new UIAccount(AccountService.GetItemById(iSpendMoneyHelperObject.EventAccountId));
        SetupUIModel(eventAccount);
        // Only the event account's id is kept on the UI helper; the loaded UIAccount is used just
        // to supply it.
        spendMoneyHelperObject.EventAccountId = eventAccount.Id;
      }

      if (TaxCodeService != null)
      {
        if (iSpendMoneyHelperObject.TaxCodeId.HasValue)
        {
          var taxCode = new UITaxCode(TaxCodeService.GetItemById(iSpendMoneyHelperObject.TaxCodeId.Value));
          spendMoneyHelperObject.TaxCode = taxCode;
        }
      }

      spendMoneyHelperObject.EventAmount = iSpendMoneyHelperObject.EventAmount;

      return spendMoneyHelperObject;
    }

    /// <summary>
    /// Builds a service helper from a clone of the container's template and copies over the form
    /// fields. Template values such as EventAccountId remain when the form has nothing to replace
    /// them.
    /// </summary>
    private ISpendMoneyHelperObject CreateISpendMoneyHelperObject(UISpendMoneyHelperObject uiSpendMoneyHelperObject)
    {
      ISpendMoneyHelperObject iSpendMoneyHelperObject = (ISpendMoneyHelperObject)Context.GetContainerObject().NewSpendMoneyHelperObject.Clone();
      iSpendMoneyHelperObject.CardId = uiSpendMoneyHelperObject.CardId;
      iSpendMoneyHelperObject.CategoryId = uiSpendMoneyHelperObject.CategoryId;
      // Only the date part is kept, so a DateOccurred of 3:45 pm becomes midnight of the same day.
      iSpendMoneyHelperObject.DateOccurred = uiSpendMoneyHelperObject.DateOccurred.Date;
      iSpendMoneyHelperObject.EventId = uiSpendMoneyHelperObject.BusinessObject.EventId;
      iSpendMoneyHelperObject.Text01 = GetStatementText(uiSpendMoneyHelperObject);

      // With no card, GetStatementText returns null, so the default text built from the reference
      // number is used.
      if (string.IsNullOrEmpty(iSpendMoneyHelperObject.Text01))
      {
        iSpendMoneyHelperObject.Text01 = GetDefaultStatementText(uiSpendMoneyHelperObject);
      }

      iSpendMoneyHelperObject.JobId = uiSpendMoneyHelperObject.JobId;
      iSpendMoneyHelperObject.Memo = uiSpendMoneyHelperObject.Memo;
      iSpendMoneyHelperObject.LineAccountId = uiSpendMoneyHelperObject.LineAccountId;
      if (BankRegisterFilter.Account != null)
      {
        iSpendMoneyHelperObject.EventAccountId = BankRegisterFilter.Account.Id;
      }
      // A missing tax code becomes a null id instead of throwing on TaxCode.Id.
      iSpendMoneyHelperObject.TaxCodeId = uiSpendMoneyHelperObject.TaxCode == null ? (int?) null : uiSpendMoneyHelperObject.TaxCode.Id;
      iSpendMoneyHelperObject.EventAmount = uiSpendMoneyHelperObject.EventAmount;

      return iSpendMoneyHelperObject;
    }

    /// <summary>
    /// Same fallback as in CreateISpendMoneyHelperObject: the card-based statement text, or the
    /// default reference text when that is null or empty.
    /// </summary>
    private string GetSpendMoneyStatementText(UISpendMoneyHelperObject uiSpendMoneyHelperObject)
    {
       string text = GetStatementText(uiSpendMoneyHelperObject);

       if (string.IsNullOrEmpty(text))
       {
         text = GetDefaultStatementText(uiSpendMoneyHelperObject);
       }

       return text;
    }

    /// <summary>
    /// Works out the statement text for a spend money entry and returns null when no card is
    /// chosen. Card bank details are used only when paying from the default electronic account; for
    /// any other account the text is the trimmed reference-based text.
    /// </summary>
    private string GetStatementText(UISpendMoneyHelperObject spendMoneyObj)
    {
      var cardLookup = spendMoneyObj.Card;

      if (cardLookup == null)
        return null;

      var cl = (UICard) cardLookup.GetUIEntityFromLookup();
      
      string statementText = cl.DefaultNameOnBankCard;
      // This compares the filter account's id with DefaultElectronicAccountId; when no default is
      // set, that id is null and the comparison is false.
      if (BankRegisterFilter != null && BankRegisterFilter.Account != null && BankRegisterFilter.Account.Id == DefaultElectronicAccountId)
      {
        if (cl.Type == CardType.Supplier)
        {
          var pCard = ConstructUIModel<ISupplier, UISupplier>(cl.BusinessObject as ISupplier);
          SetupUIModel(pCard);
          if (pCard.PaymentDetails != null && pCard.PaymentDetails.BankDetails != null && !string.IsNullOrEmpty(pCard.PaymentDetails.BankDetails.Detail1))
          {
            statementText = pCard.PaymentDetails.BankDetails.Detail1;
          }
          else
          {
            statementText = GetDefaultStatementText(spendMoneyObj);
          }
        }
        // For employees, the bank detail from pay allocation key 1 is used, but only outside NZ;
        // NZ employees always get the default text.
        if (cl.Type == CardType.Employee)
        {
          var eCard = ConstructUIModel<IEmployee, UIEmployee>(cl.BusinessObject as IEmployee);
          SetupUIModel(eCard);
          if ((eCard.PayAllocations != null) && (eCard.PayAllocations.Count > 0) && (ComplianceRegion != ComplianceRegion.NZ))
          {
            if (eCard.PayAllocations.ContainsKey(1) && eCard.PayAllocations[1].BankingDetails != null && !string.IsNullOrEmpty(eCard.PayAllocations[1].BankingDetails.Detail1))
            {
              statementText = eCard.PayAllocations[1].BankingDetails.Detail1;
            }
            else
            {
              statementText = GetDefaultStatementText(spendMoneyObj);
            }
          }
          else
          {
            statementText = GetDefaultStatementText(spendMoneyObj);
          }
        }
        // For customers and other card types in this branch, the text is just the card's default
        // bank name.
        return statementText;  
      }
      return GetTrimmedStatementText(spendMoneyObj.BusinessObject.EventId ?? _lastEventIdRead);
    }

    /// <summary>
    /// Formats the payment resource with the reference number (EventId, or _lastEventIdRead when
    /// that is null). The result is cut to 12 characters in NZ or 18 elsewhere and upper-cased; for
    /// example, a 20-character result keeps its first 18 characters outside NZ, and a 10-character
    /// one is kept whole.
    /// </summary>
    private string GetDefaultStatementText(UISpendMoneyHelperObject spendMoneyObj)
    {
      // default statement text
      var refer = spendMoneyObj.BusinessObject.EventId ?? _lastEventIdRead;
      if (ComplianceRegion == ComplianceRegion.NZ)
      {
        if (string.Format(Languages.SpendMoney_StatementText_Payment, refer).Length > 12)
        {
          return string.Format(Languages.SpendMoney_StatementText_Payment, refer).Substring(0, 12).ToUpper();
        }

        return string.Format(Languages.SpendMoney_StatementText_Payment, refer).ToUpper();
      }

      if (string.Format(Languages.SpendMoney_StatementText_Payment, refer).Length > 18)
      {
        return string.Format(Languages.SpendMoney_StatementText_Payment, refer).Substring(0,18).ToUpper();
      }

      return string.Format(Languages.SpendMoney_StatementText_Payment, refer).ToUpper();
    }

    /// <summary>
    /// Applies the same format, length limits and upper-casing as GetDefaultStatementText, but to
    /// text supplied by the caller.
    /// </summary>
    private string GetTrimmedStatementText(string text)
    {
      if (ComplianceRegion == ComplianceRegion.NZ)
      {
        if (string.Format(Languages.SpendMoney_StatementText_Payment, text).Length > 12)
        {
          return string.Format(Languages.SpendMoney_StatementText_Payment, text).Substring(0, 12).ToUpper();
        }

        return string.Format(Languages.SpendMoney_StatementText_Payment, text).ToUpper();
      }

      if (string.Format(Languages.SpendMoney_StatementText_Payment, text).Length > 18)
      {
        return string.Format(Languages.SpendMoney_StatementText_Payment, text).Substring(0, 18).ToUpper();
      }

      return string.Format(Languages.SpendMoney_StatementText_Payment, text).ToUpper();
    }

    /// <summary>
    /// The receive money counterpart of CreateUISpendMoneyHelperObject. It sets the loaded event
    /// account object itself rather than its id, and it carries no statement text.
    /// </summary>
    public UIReceiveMoneyHelperObject CreateUIReceiveMoneyHelperObject(IReceiveMoneyHelperObject iReceiveMoneyHelperObject)
    {
      var receiveMoneyHelperObject = new UIReceiveMoneyHelperObject(iReceiveMoneyHelperObject);
      receiveMoneyHelperObject.DateOccurred = iReceiveMoneyHelperObject.DateOccurred;
      receiveMoneyHelperObject.EventId = iReceiveMoneyHelperObject.EventId;

      if (JobService != null)
      {
        if (iReceiveMoneyHelperObject.JobId.HasValue)
        {
          var job = new UIJob(JobService.GetItemById(iReceiveMoneyHelperObject.JobId.Value));
          receiveMoneyHelperObject.Job = job;
        }
      }

      receiveMoneyHelperObject.Memo = iReceiveMoneyHelperObject.Memo;

      if (AccountService != null)
      {
        var lineAccount = new UIAccount(AccountService.GetItemById(iReceiveMoneyHelperObject.LineAccountId));
        SetupUIModel(lineAccount);
        receiveMoneyHelperObject.LineAccount = lineAccount;

        var eventAccount = new UIAccount(AccountService.GetItemById(iReceiveMoneyHelperObject.EventAccountId));
        SetupUIModel(eventAccount);
        receiveMoneyHelperObject.EventAccount = eventAccount;
      }

      if (TaxCodeService != null)
      {
        if (iReceiveMoneyHelperObject.TaxCodeId.HasValue)
        {
          var taxCode = new UITaxCode(TaxCodeService.GetItemById(iReceiveMoneyHelperObject.TaxCodeId.Value));
          receiveMoneyHelperObject.TaxCode = taxCode;
        }
      }

      receiveMoneyHelperObject.EventAmount = iReceiveMoneyHelperObject.EventAmount;

      return receiveMoneyHelperObject;
    }

    /// <summary>
    /// Like CreateISpendMoneyHelperObject, but with no statement text; the template's event account
    /// is replaced only when the filter has an account.
    /// </summary>
    private IReceiveMoneyHelperObject CreateIReceiveMoneyHelperObject(UIReceiveMoneyHelperObject uiReceiveMoneyHelperObject)
    {
      IReceiveMoneyHelperObject iReceiveMoneyHelperObject = (IReceiveMoneyHelperObject)Context.GetContainerObject().NewReceiveMoneyHelperObject.Clone();
      iReceiveMoneyHelperObject.CardId = uiReceiveMoneyHelperObject.CardId;
      iReceiveMoneyHelperObject.CategoryId = uiReceiveMoneyHelperObject.CategoryId;
      iReceiveMoneyHelperObject.DateOccurred = uiReceiveMoneyHelperObject.DateOccurred.Date;
      iReceiveMoneyHelperObject.EventId = uiReceiveMoneyHelperObject.BusinessObject.EventId;
      iReceiveMoneyHelperObject.JobId = uiReceiveMoneyHelperObject.JobId;
      iReceiveMoneyHelperObject.Memo = uiReceiveMoneyHelperObject.Memo;
      iReceiveMoneyHelperObject.TaxCodeId = uiReceiveMoneyHelperObject.TaxCode == null ? (int?)null : uiReceiveMoneyHelperObject.TaxCode.Id;
      iReceiveMoneyHelperObject.EventAmount = uiReceiveMoneyHelperObject.EventAmount;
      iReceiveMoneyHelperObject.LineAccountId = uiReceiveMoneyHelperObject.LineAccountId;
      if (BankRegisterFilter.Account != null)
      {
        iReceiveMoneyHelperObject.EventAccountId = BankRegisterFilter.Account.Id;
      }

      return iReceiveMoneyHelperObject;
    }

    public UICashReceiptEvent GetCashReceiptEvent(int eventId)
    {
      return new UICashReceiptEvent(CashReceiptEventService.GetItemById(eventId));
    }

    public UICashPaymentEvent GetCashPaymentEvent(int eventId)
    {
      return new UICashPaymentEvent(CashPaymentEventService.GetItemById(eventId));
    }

    /// <summary>
    /// The context is set on the new event before its single empty line is added, so the event
    /// already has its context when the line is added.
    /// </summary>
    public UICashPaymentEvent GetNewCashPaymentEventWithOneLine()
    {
      var pe = new UICashPaymentEvent(CashPaymentEventService.GetNewItem());
      pe.SetContext(Context);
      pe.Lines.Add(new UICashPaymentEventLine());
      return pe;
    }

    public UICashReceiptEvent GetNewCashReceiptEventWithOneLine()
    {
      var re = new UICashReceiptEvent(CashReceiptEventService.GetNewItem());
      re.SetContext(Context);
      re.Lines.Add(new UICashReceiptEventLine());
      return re;
    }

    public UISaleEvent GetSaleEvent(int eventId)
    {
      return new UISaleEvent(SaleEventService.GetItemById(eventId));
    }

    public UIPurchaseEvent GetPurchaseEvent(int eventId)
    {
      return new UIPurchaseEvent(PurchaseEventService.GetItemById(eventId));
    }

    public UIGeneralAccountingEvent GetGeneralAccountingEvent(int eventId)
    {
      return new UIGeneralAccountingEvent(GeneralAccountingEventService.GetItemById(eventId));
    }

    /// <summary>
    /// Payment-side types look up the cache by the selected account's id, so they need a non-null
    /// filter Account. Receipt-side types share key -1, so one receipt number is used across all
    /// accounts. On a miss TryGetValue sets the out value to null; types not listed here return
    /// false with an empty string.
    /// </summary>
    private bool TryGetCachedEventId(BankRegisterType registerType, out string cachedEventId)
    {
      cachedEventId = string.Empty;
      switch (registerType)
      {
        case BankRegisterType.SpendMoney:
        case BankRegisterType.Purchase:
        case BankRegisterType.PayBill:
          return _cachedEventIds.TryGetValue(BankRegisterFilter.Account.Id, out cachedEventId);

        case BankRegisterType.ReceiveMoney:
        case BankRegisterType.Sale:
        case BankRegisterType.ReceivePayment:
          return _cachedEventIds.TryGetValue(-1, out cachedEventId);
      }
      return false;
    }

    /// <summary>
    /// Uses the cached number when there is one. Otherwise it reads the account container's last
    /// payment or receipt reference, depending on the type, and caches it. When the account
    /// container is null, _lastEventIdRead keeps its previous value.
    /// </summary>
    private void SetLastEventIdRead(BankRegisterType selectedBankRegisterType)
    {
      string cachedEventId;
      if (TryGetCachedEventId(selectedBankRegisterType, out cachedEventId))
      {
        _lastEventIdRead = cachedEventId;
        return;
      }

      if (selectedBankRegisterType == BankRegisterType.Purchase ||
          selectedBankRegisterType == BankRegisterType.PayBill ||
          selectedBankRegisterType == BankRegisterType.SpendMoney)
      {
        // Payment numbers are cached per account, so nothing is read until an account is selected.
        if (BankRegisterFilter.Account == null)
          return;

        if (Context.GetContainerObject().AccountContainer != null)
        {
          _lastEventIdRead = Context.GetContainerObject().AccountContainer.LastEventIdCashPayment;
          // Removing the old entry first prevents Dictionary.Add from throwing ArgumentException
          // on a key that already exists.
          if (_cachedEventIds.ContainsKey(BankRegisterFilter.Account.Id))
          {
            _cachedEventIds.Remove(BankRegisterFilter.Account.Id);
          }
          _cachedEventIds.Add(BankRegisterFilter.Account.Id, _lastEventIdRead);
        }
      }
      else if (selectedBankRegisterType == BankRegisterType.ReceivePayment ||
               selectedBankRegisterType == BankRegisterType.Sale ||
               selectedBankRegisterType == BankRegisterType.ReceiveMoney)
      {
        if (Context.GetContainerObject().AccountContainer != null)
        {
          _lastEventIdRead = Context.GetContainerObject().AccountContainer.LastEventIdCashReceipt;
          if (_cachedEventIds.ContainsKey(-1))
          {
            _cachedEventIds.Remove(BankRegisterFilter.Account.Id);
          }
          _cachedEventIds.Add(-1, _lastEventIdRead);
        }
      }
    }

    /// <summary>
    /// Clears the helper's EventId so the reference falls back to _lastEventIdRead, then refreshes
    /// that number. The payment-side types do this only when an account is selected. With no helper
    /// this does nothing, and unlisted types clear the number instead.
    /// </summary>
    public void SetDefaultChequeNo_ID(BankRegisterType selectedBankRegisterType)
    {
      if (_uiBankRegisterObject == null)
      {
        return;
      }

      switch (selectedBankRegisterType)
      {
        case BankRegisterType.SpendMoney:
          if (BankRegisterFilter.Account != null)
          {
            ((UISpendMoneyHelperObject)_uiBankRegisterObject).EventId = null;
            SetLastEventIdRead(selectedBankRegisterType);
          }
          break;
        case BankRegisterType.ReceiveMoney:
          ((UIReceiveMoneyHelperObject)_uiBankRegisterObject).EventId = null;
          SetLastEventIdRead(selectedBankRegisterType);
          break;
        case BankRegisterType.Sale:
          ((UISaleHelperObject)_uiBankRegisterObject).EventId = null;
          SetLastEventIdRead(selectedBankRegisterType);
          break;
        case BankRegisterType.ReceivePayment:
          ((UIReceivePaymentHelperObject)_uiBankRegisterObject).EventId = null;
          SetLastEventIdRead(selectedBankRegisterType);
          break;
        case BankRegisterType.Purchase:
          if (BankRegisterFilter.Account != null)
          {
            ((UIPurchaseHelperObject)_uiBankRegisterObject).EventId = null;
            SetLastEventIdRead(selectedBankRegisterType);
          }
          break;
        case BankRegisterType.PayBill:
          if (BankRegisterFilter.Account != null)
          {
            ((UIPayBillHelperObject)_uiBankRegisterObject).EventId = null;
            SetLastEventIdRead(selectedBankRegisterType);
          }
          break;
        default:
          _lastEventIdRead = null;
          break;
      }
    }

    /// <summary>
    /// Same refresh as SetDefaultChequeNo_ID, but the helper's EventId is kept, so a number the
    /// user typed stays in place.
    /// </summary>
    public void ResetDefaultChequeNo_ID(BankRegisterType selectedBankRegisterType)
    {
      if (_uiBankRegisterObject == null)
      {
        return;
      }

      switch (selectedBankRegisterType)
      {
        case BankRegisterType.SpendMoney:
          if (BankRegisterFilter.Account != null)
          {
            SetLastEventIdRead(selectedBankRegisterType);
          }
          break;
        case BankRegisterType.ReceiveMoney:
          SetLastEventIdRead(selectedBankRegisterType);
          break;
        case BankRegisterType.Sale:
          SetLastEventIdRead(selectedBankRegisterType);
          break;
        case BankRegisterType.ReceivePayment:
          SetLastEventIdRead(selectedBankRegisterType);
          break;
        case BankRegisterType.Purchase:
          if (BankRegisterFilter.Account != null)
          {
            SetLastEventIdRead(selectedBankRegisterType);
          }
          break;
        case BankRegisterType.PayBill:
          if (BankRegisterFilter.Account != null)
          {
            SetLastEventIdRead(selectedBankRegisterType);
          }
          break;
        default:
          _lastEventIdRead = null;
          break;
      }
    }

    public string EventIdRead
    {
      get
      {
        return _lastEventIdRead;
      }
    }

    /// <summary>
    /// Reloads the selected account so its balance is current. The context's reference cache is
    /// tried first and the account service second, and the filter's Account is replaced with a new
    /// UI model built from the result.
    /// </summary>
    public void RefreshAccountBalance()
    {
      if (BankRegisterFilter == null || BankRegisterFilter.Account == null)
      {
        return;
      }

      IAccount account;
      if (!Context.TryGetReferenceObject(BankRegisterFilter.Account.Id, out account))
      {
        account = AccountService.GetItemById(BankRegisterFilter.Account.Id);
      }

      // Loads the account container for this account if none is loaded yet, so reference number
      // lookups have a container to read.
      if (Context.GetContainerObject().AccountContainer == null)
      {
        Context.UpdateAccountContainerById(account.Id);
      }

      var refreshedAccount = new UIAccount(account);
      SetupUIModel(refreshedAccount);
      BankRegisterFilter.Account = refreshedAccount;
    }

    /// <summary>
    /// Cleans up the helper before the base cleanup runs.
    /// </summary>
    protected override void Cleanup()
    {
      if (_uiBankRegisterObject != null)
      {
        _uiBankRegisterObject.Cleanup();
      }
      base.Cleanup();
    }
    
    /// <summary>
    /// With no company preferences, both this and ChangeableTransactions are false, so neither can
    /// be used as the simple negation of the other.
    /// </summary>
    public bool TransactionsCantBeChanged => CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions;
    public bool HasAttachedDocuments(string uid)
    { 
      // Relies on GetCount returning an entry for uid; the Dictionary indexer throws
      // KeyNotFoundException if it does not.
      return Context.GetCount(new List<string>{uid})[uid] > 0;
    }

    public Dictionary<string, int> GetAttachmentCounts(List<string> businessEventIds)
    {
      return Context.GetCount(businessEventIds);
    }

    /// <summary>
    /// Returns an empty string unless the licence has both a serial number and a data file GUID, so
    /// callers can treat empty as "cannot manage bank feeds".
    /// </summary>
    public string ManageBankFeedsUrl(string action, string onlineAction)
    {
      if (string.IsNullOrWhiteSpace(Context.CompanyLicence.SerialNumber) ||
          !Context.CompanyLicence.DataFileGuid.HasValue)
      {
        return string.Empty;
      }
      // Online files get an address built from the configured app base address, the compliance
      // region, the data file GUID and onlineAction as a query value.
      if (Context.IsOnlineFile)
      {
        string onlineBaseAddress =
          ConfigurationHelper.GetAppSettingStatic("ValnevikAppUrl", "https://app.ledger.example/");
        return
          $"{onlineBaseAddress}#/{Context.ComplianceRegion}/{Context.CompanyLicence.DataFileGuid}/bankFeeds?action={onlineAction}";
      }

      // Other files fill the configured URL template, passing the serial number, data file GUID
      // and action as format arguments 0, 1 and 2.
      return String.Format(BankFeedsSettings.Default.ManageBankFeedsUrl, Context.CompanyLicence.SerialNumber,
        Context.CompanyLicence.DataFileGuid, action);
    }

  }
}
