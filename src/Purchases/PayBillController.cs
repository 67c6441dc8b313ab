/*
 * Records a payment against a supplier's open bills and orders. It builds a new or loaded payment
 * record and fills its defaults from how the screen was opened: a bank feed statement line with an
 * account, a bank register split, a card id with a purchase id, or a single card id. It applies
 * amounts to the lines and, before saving, creates the finance-charge and discount purchase events
 * that go with the payment. Services are created lazily from the context and cached, and the
 * context's container object supplies the next event id, editability flags and the saved payment
 * id that several members read. Last-used account, date, cheque-printed flag and remittance status
 * are written to the session store after a successful new save and read back when the next record
 * is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Cheques;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Controllers.Utils.Cards;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using Environment = System.Environment;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Members such as DataRecord, EntInfo, ObjectService, SessionStore and UserPreferences are not
    /// declared in this class and come from the base type; the overrides below hook into its
    /// create, load, reversal and save steps.
    /// </summary>
    public class PayBillController : BaseControllerEvent<IIntPayBillEventService, IPayBillEvent, UIEntityList<UIPayBillEvent, IPayBillEvent>, UIPayBillEvent>,
        IPurchasesControllerPrint, VALNEVIK.Huxley.UI.Controllers.ToDoList.IPayBillController
    {
        /// <summary>
        /// Backs PurchaseService and is filled on its first access.
        /// </summary>
        private IPurchaseEventService _saleService;
        private ICategoryService _categoryService;
        private ISettlePurchaseReturnEventService _settlePurchaseReturnService;
        private IPresentationPurchasesService _salesPresentationService;

        /// <summary>
        /// Returns the base context as IPayBillContext; when the base context is not one, a new
        /// PayBillContext wrapping it is built on every access.
        /// </summary>
        public new IPayBillContext Context
        {
            get { return base.Context as IPayBillContext ?? new PayBillContext(base.Context); }
        }

        private bool? _isEditable;
        private bool? _isConvertedPayment;
        private bool _isDirty;
        private bool? _lastUsedChequeAlreadyPrinted;
        /// <summary>
        /// A new record can never be reversed. A saved one can be reversed when the company does
        /// not allow changing transactions, or, when it does, only if the payment is neither linked
        /// to a converted deposit nor still financially editable.
        /// </summary>
        public bool CanReverse 
        {
            get
            {
                return !DataRecord.IsNew && (!CompanyPreferences.ChangeableTransactions ||
                                             (!IsConvertedPayment &&
                                               !IsFinanciallyEditable(DataRecord)));
            }
        }

        /// <summary>
        /// Each of these services is created once through the context on first access and then
        /// reused for the life of the controller.
        /// </summary>
        private IPurchaseEventService PurchaseService
        {
            get { return _saleService ?? (_saleService = Context.CreateService<IPurchaseEventService>(false)); }
        }

        private ICategoryService CategoryService
        {
            get { return _categoryService ?? (_categoryService = Context.CreateService<ICategoryService>(false)); }
        }

        /// <summary>
        /// PayAll and RestoreLinesWithAmounts use this to choose between the local and the foreign
        /// amount fields.
        /// </summary>
        public bool IsCurrentCurrencyForeign { get { return DataRecord.ForeignCurrencyId.HasValue; } }

        private ISettlePurchaseReturnEventService SettlePurchaseReturnService
        {
            get { return _settlePurchaseReturnService ?? (_settlePurchaseReturnService = Context.CreateService<ISettlePurchaseReturnEventService>(false)); }
        }
        private IPresentationPurchasesService PurchasesPresentationService
        {
            get { return _salesPresentationService ?? (_salesPresentationService = Context.CreateService<IPresentationPurchasesService>(false)); }
        }
        /// <summary>
        /// Returns true when preferences are missing or forbid changes. Otherwise
        /// IsFinanciallyEditable is asked once and the answer is cached in _isEditable, so later
        /// changes to the record do not refresh it.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get
            {
                if (CompanyPreferences != null)
                {
                    if (!CompanyPreferences.ChangeableTransactions)
                    {
                        return true;
                    }

                    return !(_isEditable ?? (_isEditable = IsFinanciallyEditable(DataRecord))).Value;
                }
                return true;
            }
        }

        /// <summary>
        /// The first answer from IsLinkedToConvertedDeposit is cached and returned on every later
        /// read.
        /// </summary>
        public bool IsConvertedPayment
        {
            get { return (_isConvertedPayment ?? (_isConvertedPayment = IsLinkedToConvertedDeposit(DataRecord))).Value; }
        }

        public bool ShowSupplierInvoiceNumberInPayments { get { return UserPreferences != null && UserPreferences.ShowSupplierInvoiceNumberInPayments; } }

        public bool DefaultAccountIsElectronicPayment
        {
            // Written by SaveChangesOnAfterSaveSuccess after a new payment; false when nothing has
            // been stored yet.
            get { return Context.SessionStore.GetBoolean(StoreKeys.DefaultPaymentAccount_IsElectronicPayment, false); }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>
        /// Starts from the user preference and, once set after a new save, keeps this controller's
        /// last choice; OnAfterDataRecordCreated copies it into new records.
        /// </summary>
        public bool LastUsedChequeAlreadyPrinted
        {
            get
            {
                return (_lastUsedChequeAlreadyPrinted ?? (_lastUsedChequeAlreadyPrinted = UserPreferences.DefaultChequeAlreadyPrinted)).Value;
            }
            set { _lastUsedChequeAlreadyPrinted = value; }
        }

        /// <summary>
        /// Kept in the session store rather than in a field, so the value outlives this controller
        /// and seeds the next new payment.
        /// </summary>
        public UIDocumentAction LastUsedRemittanceStatus
        {
            get { return SessionStore.Get<UIDocumentAction>(StoreKeys.LastUsedRemittanceStatusValue); }
            set { SessionStore.SetObject(StoreKeys.LastUsedRemittanceStatusValue, value); }
        }

        private UIAccount _defaultElectronicPayment;

        /// <summary>
        /// Looked up once from the default-account settings and cached. First() throws
        /// InvalidOperationException if no electronic-payment setting exists. Because the cache
        /// test is for null, a lookup that yields null is repeated on each access.
        /// </summary>
        public UIAccount DefaultElectronicPaymentAccount
        {
            get
            {
                if (_defaultElectronicPayment == null)
                {
                    int? electronicPaymentAccId = (from a in Context.DefaultAccounts where a.SettingType == DefaultAccountSettingType.BankAccountElectronicPayments select a.AccountId).First();
                    _defaultElectronicPayment = AccountExtensionMethods.GetAccountByID(this, electronicPaymentAccId);
                }
                return _defaultElectronicPayment;
            }
        }

        private UIAccount _defaultTradeCreditors;

        /// <summary>
        /// Same lookup and caching as the electronic payment account, for the trade creditors
        /// setting.
        /// </summary>
        public UIAccount DefaultTradeCreditorsAccount
        {
            get
            {
                if (_defaultTradeCreditors == null)
                {
                    var tradeCreditorsAccId = (from a in Context.DefaultAccounts where a.SettingType == DefaultAccountSettingType.TradeCreditorsAccount select a.AccountId).First();
                    _defaultTradeCreditors = AccountExtensionMethods.GetAccountByID(this, tradeCreditorsAccId);
                }
                return _defaultTradeCreditors;
            }
        }

        /// <summary>
        /// FirstOrDefault is used rather than First, so a missing setting gives false instead of
        /// throwing; a setting with no account id also gives false.
        /// </summary>
        public bool IsDiscountsLinkedAccountSet()
        {
            var discountsLinkedAccount = (from account in Context.DefaultAccounts
                                          where account.SettingType == DefaultAccountSettingType.DiscountsTakenLinkedAccount
                                          select account).FirstOrDefault();

            return discountsLinkedAccount != null && discountsLinkedAccount.AccountId.HasValue;
        }

        public bool IsFinanceChargesLinkedAccountSet()
        {
            var fcLinkedAccount = (from account in Context.DefaultAccounts
                                   where account.SettingType == DefaultAccountSettingType.FinanceChargesLinkedAccount
                                   select account).FirstOrDefault();

            return fcLinkedAccount != null && fcLinkedAccount.AccountId.HasValue;
        }

        /// <summary>
        /// Virtual, so a derived controller can change when payments are spread across open bills;
        /// by default it follows the apply-to-oldest-bill user preference.
        /// </summary>
        public virtual bool AutoApplyPayments
        {
            get { return UserPreferences.ApplyPaymentsToOldestBill; }
        }

        public UICategory FinanceChargeCategory { get; set; }

        /// <summary>
        /// Zero and null both clear the category; any other id loads the category and wraps it in a
        /// UI model. The finance-charge builders read it only when category tracking is on and
        /// required.
        /// </summary>
        public void SetFinanceChargeCategory(int? categoryId)
        {
            if (categoryId.HasValue && categoryId != 0)
            {
                FinanceChargeCategory = ConstructUIModel<ICategory, UICategory>(CategoryService.GetItemById(categoryId.Value));
            }
            else
            {
                FinanceChargeCategory = null;
            }
        }

        public bool UseCategoryTracking
        {
            get { return CompanyPreferences != null && CompanyPreferences.TrackCategories; }
        }

        public bool RequireCategory
        {
            get
            {
                return CompanyPreferences != null && CompanyPreferences.RequireCategory == PreferencesUseCategoryTrackingAction.Required;
            }
        }

        private CallingForm? _isCalledFrom;

        /// <summary>
        /// Works out the calling form once and caches it. MatchTransactions is the only form
        /// detected, from a bank feed statement line at parameter 0 and an account at parameter 1;
        /// anything else is cached as Unknown. Example: parameters { statementLine, account, true }
        /// give MatchTransactions, while { 12, 34 } give Unknown.
        /// </summary>
        public bool IsCalledFrom(CallingForm formToCheck)
        {
            if (_isCalledFrom.HasValue)
            {
                return _isCalledFrom.Value == formToCheck;
            }

            // Cached before the checks run, so a later call never re-reads the parameters.
            _isCalledFrom = CallingForm.Unknown;

            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count() >= 2)
                {
                    var firstParam = ((object[])EntInfo.Parameters)[0];
                    var secondParam = ((object[])EntInfo.Parameters)[1];

                    if (firstParam is UIBankFeedStatementLine)
                    {
                        if (secondParam is UIAccount)
                        {
                            _isCalledFrom = CallingForm.MatchTransactions;
                        }
                    }
                }
            }

            return _isCalledFrom == formToCheck;
        }

        /// <summary>
        /// Parameter 0 being a BankRegisterSplitInfo marks an entry from the bank register;
        /// GetSplit reads the same value.
        /// </summary>
        public bool CalledFromBankRegister
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    return EntInfo.Parameters.Any() && ((object[])EntInfo.Parameters)[0] is BankRegisterSplitInfo;
                }
                return false;
            }
        }

        /// <summary>
        /// Two leading int parameters are a card id and a purchase id, as OnAfterDataRecordCreated
        /// and AutoApplyPaymentToDefaultPurchase consume them. Example: { 5, 81 } gives true and {
        /// 5 } gives false.
        /// </summary>
        public bool CalledFromPurchaseOrPurchaseRegister
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() >= 2)
                    {
                        return ((object[])EntInfo.Parameters)[0] is int && ((object[])EntInfo.Parameters)[1] is int;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Needs exactly one int parameter; with two ints CalledFromPurchaseOrPurchaseRegister
        /// holds instead, so the two are never both true.
        /// </summary>
        public bool CalledFromSpendMoney
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() == 1)
                    {
                        return ((object[])EntInfo.Parameters)[0] is int;
                    }
                }
                return false;
            }
        }

        public bool CalledForEdit
        {
            get { return EntInfo.Mode == EditMode.Edit; }
        }

        private IList<PurchasesControllerPrintHelper> _printDiscounts;

        /// <summary>
        /// Created on first read; SetPurchasesPrintInfo appends one entry per inserted discount.
        /// </summary>
        public IList<PurchasesControllerPrintHelper> PrintDiscounts
        {
            get { return _printDiscounts != null ? _printDiscounts : (_printDiscounts = new List<PurchasesControllerPrintHelper>());}
        }

        private PurchasesControllerPrintHelper _printFinanceCharges;

        public PurchasesControllerPrintHelper PrintFinanceCharges
        {
            get { return _printFinanceCharges != null ? _printFinanceCharges : (_printFinanceCharges = new PurchasesControllerPrintHelper()); }
        }

        /// <summary>
        /// Standard .NET currency format with two decimals, used for the remaining amount in the
        /// bank feed alert; for example, 12.5 shows as 12.50 with the current culture's currency
        /// symbol.
        /// </summary>
        private const string DecimalNotation = "C2";
        /// <summary>
        /// Set from the context after a container save; GetFormReturnValue prefers it over
        /// DataRecord.Id.
        /// </summary>
        private int? _lastSavedPayBillId;
        /// <summary>
        /// Account id caches for the Get...AccountId methods. Each is null until first read and
        /// stays null when the setting has no account.
        /// </summary>
        private int? _tradeCreditorsId;
        private int? _depositsPaidAccountId;
        private int? _discountTakenAccountId;
        private int? _financeChargeAccountId;
        /// <summary>
        /// These four fields are filled through ref by InitPurgeTransaction; IsPurgeTransaction,
        /// GetOutstandingAmount and GetTotalAmountDue read them.
        /// </summary>
        private IEnumerable<IBaseBusinessEventSummary> _ibaseBusinessEventSummaryDetail;
        private decimal _outStandingAmount;
        private decimal _totalAmountDue;
        /// <summary>
        /// Event id shown for the payment. Null means it has not been loaded yet, and EventIdRead
        /// reloads it; it is cleared whenever the account changes or a new or reversed record is
        /// built.
        /// </summary>
        private string _lastEventIdRead;
        /// <summary>
        /// Account the current event id belongs to; AccountChanged compares against it.
        /// </summary>
        protected int? _currentAccountId;
        private readonly IUIPayBillEventHelper _helper;
        private readonly IMessageBoxAlert _alert;

        /// <summary>
        /// Turns a loaded payment into its reversal: the amount is negated (150.00 paid becomes
        /// -150.00), the memo names the original id and card, the address is cleared and the cheque
        /// flag is reset, while tax mode, remittance status and date are copied from the original.
        /// EventId and the cached id are cleared so LoadNextEventId fetches a fresh number, taking
        /// the container's value first and otherwise the reversal sequence.
        /// </summary>
        protected override void OnAfterLoadReversal(UIPayBillEvent orginal)
        {
            base.OnAfterLoadReversal(orginal);

            _isDirty = true;

            // Set value as inversed
            DataRecord.AmountPaid = orginal.AmountPaid*decimal.MinusOne;

            // Reversing should use the Default values, like a new transaction
            DataRecord.EventId = null;
            _lastEventIdRead = null;

            // Records the account the new id will belong to, so a later AccountChanged call with
            // the same account does not clear the id again.
            if (DataRecord.Account != null)
            {
                _currentAccountId = DataRecord.Account.Id;
            }

            DataRecord.Memo = String.Format(Languages.Event_ReversalMemoText, orginal.EventId, orginal.Card.CardName);
            DataRecord.Address = "";
            DataRecord.ChequeAlreadyPrinted = false;
            DataRecord.IsTaxInclusive = orginal.IsTaxInclusive;
            DataRecord.RemittanceStatus = orginal.RemittanceStatus;
            DataRecord.DateOccurred = orginal.DateOccurred;

            LoadNextEventId();
        }

        /// <summary>
        /// Seeds the session's last-used payment account from the company's stored last-used
        /// setting, for GetDefaultAccount to pick up. First() throws if that setting is absent; a
        /// null account id leaves the session value untouched.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            var paymentId = (from a in Context.DefaultAccounts where a.SettingType == DefaultAccountSettingType.PaymentEntriesLastUsedValue select a.AccountId).First();

            if (paymentId.HasValue)
            {
                SessionStore.SetInt(StoreKeys.PayBillLastUsedAccountId, paymentId.Value);
            }
        }

        // The naming of these interfaces/classes describes the intent that this method is expected to achieve
        public interface IPayBillMatchBankFeedAmountResult
        {
            /// <summary>
            /// Callers pass what to do with a matched line index. The matched result runs it and
            /// the no-match result ignores it, so callers need no null or flag checks.
            /// </summary>
            void MatchedLine(Action<int> matchedLineAction);
        }

        /// <summary>
        /// Carries the index of the line whose amount matched the payment exactly.
        /// </summary>
        private class PayBillMatchBankFeedAmountResultMatched : IPayBillMatchBankFeedAmountResult
        {
            private readonly int _matchedLineIndex;

            public PayBillMatchBankFeedAmountResultMatched(int matchedLineIndex)
            {
                _matchedLineIndex = matchedLineIndex;
            }

            public void MatchedLine(Action<int> matchedLineAction)
            {
                if (matchedLineAction != null)
                {
                    matchedLineAction(_matchedLineIndex);
                }
            }
        }

        private class PayBillMatchBankFeedAmountResultNoMatched : IPayBillMatchBankFeedAmountResult
        {
            public void MatchedLine(Action<int> matchedLineAction) { }
        }

        /// <summary>
        /// Only acts for a new payment opened from bank feed matching, with parameter 2 true and a
        /// card chosen. It first asks the helper for a line whose amount equals the payment exactly
        /// and returns that index. Otherwise it spreads the amount over open bills and alerts when
        /// some is left unallocated. Every other case, including the spread case, yields the
        /// no-match result.
        /// </summary>
        public IPayBillMatchBankFeedAmountResult MatchBankFeedAmount()
        {
            var isNewBillFromExisting = EntInfo.GetParameter<bool>(2);

            if (EntInfo.Mode != EditMode.New)
            {
                return new PayBillMatchBankFeedAmountResultNoMatched();
            }

            if (!IsCalledFrom(CallingForm.MatchTransactions))
            {
                return new PayBillMatchBankFeedAmountResultNoMatched();
            }

            if (!isNewBillFromExisting)
            {
                return new PayBillMatchBankFeedAmountResultNoMatched();
            }

            if (DataRecord.Card == null)
            {
                return new PayBillMatchBankFeedAmountResultNoMatched();
            }

            var matchedLineIndex = _helper.ApplyExactAmountToBill(DataRecord);
            if (matchedLineIndex.HasValue)
            {
                return new PayBillMatchBankFeedAmountResultMatched(matchedLineIndex.Value);
            }

            // Returns 0 without touching any line unless the record is new and the
            // apply-to-oldest-bill preference is on, so with that preference off no alert appears.
            // Example: if 50 of a 500 payment is reported as left over, the alert shows 50 in
            // currency format.
            var amountRemaining = AutoApplyPaymentsOnPurchase(DataRecord == null ? 0 : DataRecord.AmountPaid);

            if (amountRemaining > 0)
            {
                _alert.Show(MessageBoxAlertType.Alert, string.Format(Languages.Bankfeeds_Allocation_Remaining, amountRemaining.ToString(DecimalNotation)));
            }

            return new PayBillMatchBankFeedAmountResultNoMatched();
        }

        /// <summary>
        /// Fills a fresh payment record. The finance-charge line comes from the container and
        /// points at trade creditors with purchase id 0, a placeholder that
        /// SaveChangesPrePerformSave replaces with the inserted finance charge's id. Bank feed
        /// matching returns after setting the statement defaults, skipping the base call and all
        /// the steps below it.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIPayBillEvent dataRecord)
        {
            var container = Context.GetContainerObject();

            dataRecord.FinanceChargeLine = container.FinanceChargeLine;

            dataRecord.FinanceChargeLine.AccountId = GetTradeCreditorsAccountId();
            dataRecord.FinanceChargeLine.PurchaseEventId = 0;

            if (IsCalledFrom(CallingForm.MatchTransactions))
            {
                SetBankFeedStatementLineDefaults(dataRecord);
                return;
            }

            // Cheque and remittance choices carry over from the previous new payment.
            dataRecord.ChequeAlreadyPrinted = LastUsedChequeAlreadyPrinted;
            dataRecord.RemittanceStatus = LastUsedRemittanceStatus;
            var split = GetSplit();

            if (!split.HasValue)
            {
                // Without a split, the date is the last-used payment date, or today when none is
                // stored.
                dataRecord.DateOccurred = Context.SessionStore.GetDateTime(StoreKeys.PayBillLastUsedDate, DateUtility.TodayForClient());
            }
            else
            {
                // A bank register split supplies the date, card, account, memo, event id and
                // amount; the amount is later auto-applied across open bills.
                dataRecord.DateOccurred = split.Value.Date;
                dataRecord.BusinessObject.CardId = split.Value.CardID;
                dataRecord.BusinessObject.AccountId = split.Value.AccountID;
                dataRecord.Memo = split.Value.Memo;
                dataRecord.BusinessObject.EventId = split.Value.EventId;
                dataRecord.AmountPaid = split.Value.Amount;

                if (dataRecord.Card != null)
                {
                    dataRecord.Address = dataRecord.CardEntity.GetCardFullAddressByIndex(1);
                }
            }

            // Bills get a purchase line against trade creditors and orders get a line against
            // deposits paid, each pointing back at its bill or order id. Every line's discount is
            // reset, whatever its type.
            foreach (var detail in dataRecord.Lines.OfType<UIPayBillEventLineInput>())
            {
                if (detail.LineType == PurchaseRegisterType.Bill)
                {
                    detail.InjectParentEvent(dataRecord);

                    var purchaseLine = ObjectService.GetNewEventLine();
                    purchaseLine.PurchaseEventId = detail.PurchaseId;
                    purchaseLine.AccountId = GetTradeCreditorsAccountId();
                    detail.InjectNewPurchaseLine(purchaseLine);
                }

                if (detail.LineType == PurchaseRegisterType.Order)
                {
                    detail.InjectParentEvent(dataRecord);

                    var orderLine = ObjectService.GetNewOrderLine();
                    orderLine.PurchaseOrderId = detail.PurchaseId;
                    orderLine.AccountId = GetDepositsPaidAccountId();
                    detail.InjectNewPurchaseLine(orderLine);
                }

                // New discount amount
                detail.ResetDiscount();
            }

            base.OnAfterDataRecordCreated(dataRecord);

            // GetDefaultAccount tries the record's own account first, then the split or the
            // session, then the stored setting, then the first active cash or credit card bank
            // account.
            var defaultAcct = GetDefaultAccount();

            if (defaultAcct != null) dataRecord.Account = AccountExtensionMethods.GetAccountByID(this, defaultAcct);

            // An int at parameter 0 is a card id and selects the supplier card.
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length != 0)
                {
                    var firstParam = ((object[])EntInfo.Parameters)[0];
                    if (firstParam is int)
                    {
                        dataRecord.Card = dataRecord.BuildLookup<UICardLookup, ICardLookup>((int)firstParam);
                    }
                }
            }

            // An int at parameter 1 is a purchase id, and that line is paid in full. A foreign
            // line with a foreign balance also switches the payment to that line's currency and
            // rate. Example: a local line owing 240.00 sets both AppliedAmount and AmountPaid to
            // 240.00.
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length > 1)
                {
                    var secondParam = ((object[])EntInfo.Parameters)[1];
                    if (secondParam is int)
                    {
                        var id = (int)secondParam;

                        var line = dataRecord.Lines.FirstOrDefault(x => x.PurchaseId == id);

                        if (line != null)
                        {
                            if (line.IsForeignPayment && line.TotalOwedForeign.HasValue)
                            {
                                dataRecord.ForeignCurrencyId = line.ForeignCurrencyId;
                                dataRecord.ForeignCurrencyCode = line.ForeignCurrencyCode;
                                dataRecord.CurrencyExchangeRate = line.CurrencyExchangeRate;
                                // Chained assignment, so the line's applied foreign amount and the
                                // payment's foreign total get the same value.
                                line.AppliedAmountForeign = dataRecord.AmountPaidForeign = line.TotalOwedForeign ?? 0m;
                            }
                            else if (line.TotalOwed.HasValue)
                            {
                                line.AppliedAmount = dataRecord.AmountPaid = line.TotalOwed ?? 0m;
                            }
                        }
                    }
                }
            }

            // Split amounts are spread over open bills even when the user preference is off,
            // because true is passed instead of AutoApplyPayments.
            if (split.HasValue)
            {
                AutoApplyPaymentsOnPurchase(dataRecord.AmountPaid, true);
            }


            // Cleared so LoadNextEventId below fetches a number for the account just chosen.
            _lastEventIdRead = null;

            if (dataRecord.Account != null)
            {
                _currentAccountId = dataRecord.Account.Id;
            }

            LoadNextEventId();
        }

        /// <summary>
        /// Takes the account, date, withdrawal amount and memo from the statement line and account
        /// at parameters 0 and 1. A line without a withdrawal or a null account throws
        /// ArgumentException, and a parameter of the wrong type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private void SetBankFeedStatementLineDefaults(UIPayBillEvent dataRecord)
        {
            if (null == dataRecord)
                throw new ArgumentNullException("dataRecord");

            var bankFeedStatementLine = (UIBankFeedStatementLine)((object[])EntInfo.Parameters)[0];
            if (!bankFeedStatementLine.Withdrawal.HasValue)
                throw new ArgumentException("bankStatementLine");

            var uiAccount = (UIAccount)((object[])EntInfo.Parameters)[1];
            if (null == uiAccount)
                throw new ArgumentException("uiAccount");

            dataRecord.Account = uiAccount;
            dataRecord.DateOccurred = bankFeedStatementLine.Date;
            dataRecord.AmountPaid = bankFeedStatementLine.Withdrawal.Value;

            if (null != bankFeedStatementLine.DescriptionDisplay)
            {
                // New lines in the statement description are removed so the memo stays on one
                // line.
                dataRecord.Memo = string.Format(Languages.PayBill_Payment_Memo, bankFeedStatementLine.DescriptionDisplay.Replace(Environment.NewLine, string.Empty));
            }

            // Property-change suppression is lifted and validation suppressed only around the
            // event id assignment. Afterwards validation is restored to its saved status and
            // SuppressUIPropertyChanged is set back to true.
            dataRecord.SuppressUIPropertyChanged = false;

            var oldValidationState = Context.Validation.ValidationStatus;
            Context.Validation.CreateValidationStatusScope(ObjectValidationState.SuppressValidation);

            // Cheque withdrawals take the cheque number found in the statement line; any other
            // type gets the localized electronic funds transfer abbreviation.
            dataRecord.EventId = bankFeedStatementLine.Type == BankFeedTransactionType.Cheque
                                     ? bankFeedStatementLine.ExtractChequeNum()
                                     : Languages.ElectronicFundsTransferAbbreviation;

            Context.Validation.CreateValidationStatusScope(oldValidationState);
            dataRecord.SuppressUIPropertyChanged = true;

            // Statement matches are always flagged as printed and tax inclusive, regardless of the
            // user's last-used values.
            dataRecord.IsTaxInclusive = true;
            dataRecord.ChequeAlreadyPrinted = true;
        }

        /// <summary>
        /// Returns parameter 0 when it is a BankRegisterSplitInfo and null otherwise; the split is
        /// a value type, so callers read it through Value.
        /// </summary>
        private BankRegisterSplitInfo? GetSplit()
        {
            if (EntInfo.Parameters != null && EntInfo.Parameters.Length != 0)
            {
                if (((object[])EntInfo.Parameters)[0] is BankRegisterSplitInfo)
                {
                    return (BankRegisterSplitInfo)((object[])EntInfo.Parameters)[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the session's last-used account, with 0 as the default value.
        /// </summary>
        private int? GetPreviouslyUsedAccount()
        {
            return Context.SessionStore.GetInt(StoreKeys.PayBillLastUsedAccountId, 0);
        }

        /// <summary>
        /// A split's account takes priority over the previously used one.
        /// </summary>
        private int? GetDefaultAccountFromSplit()
        {
            var split = GetSplit();

            return split == null ? GetPreviouslyUsedAccount() : split.Value.AccountID;
        }

        /// <summary>
        /// Picks the payment account by priority: the loaded record's account; the split's or the
        /// session's last-used account; the company's stored last-used payment setting when it is
        /// non-zero; the first active cash-on-hand bank account; and the first active credit card
        /// account. Each later step runs only while the result is still null, and null is returned
        /// when all of them fail.
        /// </summary>
        private int? GetDefaultAccount()
        {
            if (IsDataRecordLoaded)
            {
                if (DataRecord.Account != null)
                {
                    return DataRecord.Account.Id;
                }
            }

            var defaultAccountId = GetDefaultAccountFromSplit();

            if (defaultAccountId == null)
            {
                var acc = Context.DefaultAccounts.First(x => x.SettingType == DefaultAccountSettingType.PaymentEntriesLastUsedValue);
                if (acc.AccountId != null && acc.AccountId.Value != 0)
                {
                    defaultAccountId = acc.AccountId;
                }
            }

            if (defaultAccountId == null)
            {
                // A lookup controller restricted to bank accounts supplies the last fallback and
                // is disposed when the block ends.
                using (var controller = ConstructController<AccountLookupController>())
                {
                    if (controller != null)
                    {
                        controller.AccListType = AccountListType.BankAccount;
                        var defaultBank = controller.GetDefaultAccount(account => account.SubType == SubAccountType.CashOnHand && !account.IsInactiveAccount)
                                          ?? controller.GetDefaultAccount(account => account.SubType == SubAccountType.CreditCard && !account.IsInactiveAccount);

                        if (defaultBank != null)
                        {
                            defaultAccountId = defaultBank.Id;
                        }
                    }
                }
            }

            return defaultAccountId;
        }

        /// <summary>
        /// True for each entry path opened from another screen: bank register, purchase or purchase
        /// register, spend money, and bank feed matching.
        /// </summary>
        public bool IsCloseAfterSaveNeeded
        {
            get
            {
                return
                    CalledFromBankRegister ||
                    CalledFromPurchaseOrPurchaseRegister ||
                    CalledFromSpendMoney ||
                    IsCalledFrom(CallingForm.MatchTransactions);
            }
        }

        /// <summary>
        /// Loaded records take AmountPaid from the stored business object amount. For foreign
        /// payments the foreign total is the sum of the lines' foreign amounts, counting missing
        /// ones as 0; for example, lines of 100.00 and null give 100.00.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIPayBillEvent dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            dataRecord.AmountPaid = dataRecord.BusinessObject.Amount.Value;    //AmountPaid needs to be set separately when saved records are loaded

            if (dataRecord.IsForeignPayment)
            {
                // Foreign amount is not set during service save so need to retrieve
                dataRecord.AmountPaidForeign = dataRecord.BusinessObject.Lines.Sum(l => l.AmountForeign ?? 0m);
            }

            // Sets the account the event id belongs to before the id is loaded.
            if (dataRecord.Account != null)
            {
                _currentAccountId = dataRecord.Account.Id;
            }

            LoadNextEventId();
        }

        /// <summary>
        /// Runs before the payment itself is saved and inserts the companion events first, so their
        /// ids exist: a finance-charge purchase for a new payment with a non-zero charge, then one
        /// discount purchase and one settlement record per discount line. Returns early when the
        /// objects are not the expected payment types or when there are no discounts.
        /// </summary>
        protected override void SaveChangesPrePerformSave(IUIObject uiObjectToSave, object extractedObject)
        {
            base.SaveChangesPrePerformSave(uiObjectToSave, extractedObject);

            // Ensure the uiObjectToSave and extractedObject are the data record that we expect.
            var uiBill = uiObjectToSave as UIPayBillEvent;
            if (null == uiBill)
                return;

            var bill = extractedObject as IPayBillEvent;
            if (null == bill)
                return;

            IPurchaseEvent financeCharge = null;

            if (uiBill.IsNew && uiBill.FinanceCharge != 0)
            {
                financeCharge = CreateFinanceChargeEvent();
            }

            var discounts = CreateDiscounts();

            if (financeCharge != null)
            {
                var insertedFinanceCharge = PurchaseService.InsertItem(financeCharge);
                var purchaseId = insertedFinanceCharge.Id;

                // The line left at purchase id 0 by OnAfterDataRecordCreated is the finance-charge
                // line, and it receives the new purchase id so the payment settles the charge just
                // inserted. When the extracted bill has no such line, the record's own
                // FinanceChargeLine is used instead.
                var financeChargeToPayLine = bill.Lines.OfType<IPayBillToPurchaseEventLine>().Where(x => x.PurchaseEventId == 0).FirstOrDefault();

                if(financeChargeToPayLine == null)
                {
                    financeChargeToPayLine = uiBill.FinanceChargeLine;
                }

                if (financeChargeToPayLine != null)
                {
                    financeChargeToPayLine.PurchaseEventId = purchaseId;
                }

                // Bind FinanceCharge with PayBill
                bill.CategoryId = financeCharge.CategoryId;

                SetPurchasesPrintInfo(insertedFinanceCharge, false);
            }

            // Save Price Discount Event Here.
            if (discounts == null || !discounts.Any()) return;
            {
                foreach (var applyPurchaseDiscountHelper in discounts)
                {
                    // Each discount is inserted first, and its result is passed to
                    // GetSettledDiscount so the settlement refers to the stored discount event.
                    // When the insert returns null no print entry is added, but the settlement is
                    // still inserted.
                    var purchaseDiscountEvent = PurchaseService.InsertItem(applyPurchaseDiscountHelper.GetDiscount());

                    if (purchaseDiscountEvent != null)
                    {
                        SetPurchasesPrintInfo(purchaseDiscountEvent, true);
                    }

                    // Save Settled Price Related to DiscountEvent
                    SettlePurchaseReturnService.InsertItem(applyPurchaseDiscountHelper.GetSettledDiscount(purchaseDiscountEvent));
                }
            }
        }

        /// <summary>
        /// Loads the payment, its finance-charge and discount request data into the container and
        /// adds the record's local validation results. Nothing is added when the container is not a
        /// pay bill container, already holds a payment, or the record cannot be saved, so a payment
        /// placed there earlier is never replaced.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var billBaseContainer = container as IPayBillContainer;
            if (billBaseContainer == null)
            {
                return;
            }

            // Make sure we use the same payment object as SavedAndClose (use SafeTransfer when possible!)
            if (billBaseContainer.PayBill != null)
            {
                return;
            }

            if (!(DataRecord).CanPerformSave)
            {
                return;
            }

            billBaseContainer.PayBill = DataRecord.BusinessObject;
            PopulateFinanceChargeEventReqInfo(billBaseContainer);
            PopulateDiscountReqInfo(billBaseContainer);
            results.AddRange((DataRecord).ValidationResultsLocal());
        }

        /// <summary>
        /// After the container save, keeps the saved payment id for GetFormReturnValue and
        /// printing, and records print info for the finance charge and for each discount the
        /// context reports.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            _lastSavedPayBillId = Context.SavedPayBillId;

            if (Context.FinanceCharge != null)
            {
                SetPurchasesPrintInfo(Context.FinanceCharge, false);
            }

            if(Context.DiscountPrintList == null || Context.DiscountPrintList.Count == 0){return;}
            foreach (var purchaseEvent in Context.DiscountPrintList)
            {
                SetPurchasesPrintInfo(purchaseEvent, true);
            }
        }

        /// <summary>
        /// The id from a container save comes first, then the record's own id.
        /// </summary>
        public int? GetFormReturnValue()
        {
            return _lastSavedPayBillId ?? DataRecord.Id;
        }

        /// <summary>
        /// Only new payments update the session's last-used values, so editing an old payment never
        /// changes what the next new one starts with. The electronic-payment flag is stored only
        /// when a default electronic payment account exists, and is true when the chosen account
        /// compares equal to it with ==.
        /// </summary>
        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();

            if (EntInfo.Mode == EditMode.New)
            {
                LastUsedChequeAlreadyPrinted = DataRecord.ChequeAlreadyPrinted;
                LastUsedRemittanceStatus = DataRecord.RemittanceStatus;

                if (DefaultElectronicPaymentAccount != null)
                {
                    Context.SessionStore.SetBoolean(StoreKeys.DefaultPaymentAccount_IsElectronicPayment, DataRecord.Account == DefaultElectronicPaymentAccount);
                }

                Context.SessionStore.SetDateTime(StoreKeys.PayBillLastUsedDate, DataRecord.DateOccurred.Date);

                if (DataRecord.Account != null)
                {
                    Context.SessionStore.SetInt(StoreKeys.PayBillLastUsedAccountId, DataRecord.Account.Id);
                }
            }
        }

        /// <summary>
        /// No id means there is nothing to load, so null is returned. Reversal mode loads a
        /// reversal container; otherwise the payment container is loaded with the default account.
        /// A missing container or payment throws ObjectNotFound.
        /// </summary>
        public override IPayBillEvent GetDataObject()
        {
            if (EntInfo.Id == null)
            {
                return null;
            }

            var container = InReversalMode
                                ? Context.GetReversalContainerObjectById(Convert.ToInt32(EntInfo.Id))
                                : Context.GetPayBillContainerObjectById(Convert.ToInt32(EntInfo.Id), GetDefaultAccount());

            if (container == null || container.PayBill == null)
                throw new HuxleyUIException(UIExceptionCode.ObjectNotFound);
                
            return container.PayBill;
        }

        /// <summary>
        /// Builds the new payment's container with the default account, so new lines and event
        /// numbering start from that account; a missing container or payment throws ObjectNotFound.
        /// </summary>
        public override IPayBillEvent GetNewItem()
        {
            var container = Context.GetNewPayBillContainerObject(GetDefaultAccount());

            if (container == null || container.PayBill == null)
                throw new HuxleyUIException(UIExceptionCode.ObjectNotFound);

            return container.PayBill;
        }

        /// <summary>
        /// A null record or a missing container gives false. For the payment the container holds,
        /// the container's precomputed flag is used; any other payment is checked by the object
        /// service.
        /// </summary>
        public bool IsFinanciallyEditable(UIPayBillEvent busEvent)
        {
            if (busEvent == null)
            {
                return false;
            }

            var container = Context.GetContainerObject();

            if (container == null || container.PayBill == null)
            {
                return false;
            }

            if (busEvent.Id == container.PayBill.Id)
            {
                return container.IsFinanciallyEditable;
            }
            return ObjectService.IsFinanciallyEditable(busEvent.BusinessObject);
        }

        /// <summary>
        /// Uses the container's flag for the container's payment; any other payment is checked by a
        /// presentation service query by id.
        /// </summary>
        public bool IsBusinessEventReconciled(UIPayBillEvent busEvent)
        {
            if (busEvent == null)
            {
                return false;
            }
            var container = Context.GetContainerObject();
            if (busEvent.Id == container.PayBill.Id)
            {
                return container.HasReconciledLineItem;
            }
            return
                Context.CreateService<IPresentationService>(false).JournalTransactionHasReconciledLineItemByBusinessEventId(busEvent.Id);
        }

        /// <summary>
        /// Uses the container's flag for the container's payment; otherwise the object service
        /// decides.
        /// </summary>
        private bool IsLinkedToConvertedDeposit(UIPayBillEvent busEvent)
        {
            if (busEvent == null)
            {
                return false;
            }

            var container = Context.GetContainerObject();

            if (busEvent.Id == container.PayBill.Id)
            {
                return container.IsLinkedToConvertedDeposit;
            }
            return ObjectService.IsLinkedToConvertedDeposit(DataRecord.BusinessObject);
        }

        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return (DataRecord).FirstValidationResults();
        }

        /// <summary>
        /// For AU, statement text is generated only when the chosen account is the default
        /// electronic payment account and a card entity exists, using the saved event id or the
        /// next one; otherwise it is emptied. For NZ, reference, particulars and code come from the
        /// card when paying from that account and are blanked otherwise. Other regions leave these
        /// fields unchanged.
        /// </summary>
        public void SetStatementText()
        {
            switch (ComplianceRegion)
            {
                case ComplianceRegion.AU:
                    DataRecord.StatementText = DataRecord.Account == DefaultElectronicPaymentAccount && DataRecord.CardEntity != null ? this.GenerateStatementTextAU(DataRecord.CardEntity, DataRecord.BusinessObject.EventId ?? EventIdRead) : "";
                    break;

                case ComplianceRegion.NZ:
                    if (DataRecord.Account == DefaultElectronicPaymentAccount)
                    {
                        var statementText = this.GenerateStatementTextNZ(DataRecord.CardEntity);
                        DataRecord.ReferenceNZ = statementText.Reference;
                        DataRecord.ParticularsNZ = statementText.Particulars;
                        DataRecord.CodeNZ = statementText.NZCode;
                    }
                    else
                    {
                        DataRecord.ReferenceNZ = "";
                        DataRecord.ParticularsNZ = "";
                        DataRecord.CodeNZ = "";
                    }
                    break;
            }
        }

        /// <summary>
        /// Local-currency version of the purchase-id step in OnAfterDataRecordCreated: the line for
        /// the id at parameter 1 is paid its full owed amount and AmountPaid is set to match. No
        /// foreign fields are touched.
        /// </summary>
        public void AutoApplyPaymentToDefaultPurchase()
        {
            // And select the first line by default, fulfilling 'auto applying payment' functionality for new purchase pay
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length > 1)
                {
                    var secondParam = ((object[])EntInfo.Parameters)[1];
                    if (secondParam is int)
                    {
                        var id = (int)secondParam;

                        var line = DataRecord.Lines.FirstOrDefault(x => x.PurchaseId == id);

                        if (line != null)
                        {
                            if (line.TotalOwed.HasValue)
                            {
                                line.AppliedAmount = DataRecord.AmountPaid = line.TotalOwed ?? 0m;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The public entry points follow the apply-to-oldest-bill preference; the private
        /// overloads take the flag so OnAfterDataRecordCreated can force it on.
        /// </summary>
        public decimal AutoApplyPaymentsOnPurchase(decimal amount)
        {
            return AutoApplyPaymentsOnPurchase(amount, AutoApplyPayments);
        }

        public decimal AutoApplyPaymentsOnPurchaseForeign(decimal amount)
        {
            return AutoApplyPaymentsOnPurchaseForeign(amount, AutoApplyPayments);
        }

        /// <summary>
        /// Returns the amount the helper could not place. Returns 0 and changes nothing when the
        /// record is not new, the flag is off or DataRecord is null.
        /// </summary>
        private decimal AutoApplyPaymentsOnPurchase(decimal amount, bool autoApplyPayments)
        {
            return (EntInfo.Mode == VALNEVIK.Huxley.UI.API.Base.EditMode.New) && autoApplyPayments && DataRecord != null
                           ? _helper.AutoApplyPaymentsOnPurchase(DataRecord, amount)
                           : 0;
        }

        private decimal AutoApplyPaymentsOnPurchaseForeign(decimal amount, bool autoApplyPayments)
        {
            return (EntInfo.Mode == VALNEVIK.Huxley.UI.API.Base.EditMode.New) && autoApplyPayments && DataRecord != null
                           ? _helper.AutoApplyPaymentsOnPurchaseForeign(DataRecord, amount)
                           : 0;
        }

        /// <summary>
        /// Reads the trade creditors setting once and caches it; First() throws if the setting is
        /// missing. When the setting has no account, -1 is returned and the lookup repeats on the
        /// next call, because the cache stays null.
        /// </summary>
        public int GetTradeCreditorsAccountId()
        {
            if (!_tradeCreditorsId.HasValue)
            {
                _tradeCreditorsId = Context.DefaultAccounts.First(x => x.SettingType == DefaultAccountSettingType.TradeCreditorsAccount).AccountId;
            }

            return _tradeCreditorsId ?? -1;
        }

        /// <summary>
        /// Same caching and -1 rule, for the deposits paid account used by order lines.
        /// </summary>
        public int GetDepositsPaidAccountId()
        {
            if (!_depositsPaidAccountId.HasValue)
            {
                _depositsPaidAccountId = (from a in Context.DefaultAccounts where a.SettingType == DefaultAccountSettingType.DepositsPaidAccount select a.AccountId).First();
            }

            return _depositsPaidAccountId ?? -1;
        }

        /// <summary>
        /// Same caching and -1 rule, for the discounts taken linked account.
        /// </summary>
        public int GetDiscountTakenAccountId()
        {
            if (!_discountTakenAccountId.HasValue)
            {
                _discountTakenAccountId = (from a in Context.DefaultAccounts where a.SettingType == DefaultAccountSettingType.DiscountsTakenLinkedAccount select a.AccountId).First();
            }

            return _discountTakenAccountId ?? -1;
        }

        /// <summary>
        /// Same caching and -1 rule, for the finance charge account used on the charge's only line.
        /// </summary>
        public int GetFinanceChargeAccountId()
        {
            if (!_financeChargeAccountId.HasValue)
            {
                _financeChargeAccountId = (from a in Context.DefaultAccounts where a.SettingType == DefaultAccountSettingType.FinanceChargesLinkedAccount select a.AccountId).First();
            }

            return _financeChargeAccountId ?? -1;
        }

        /// <summary>
        /// Creates a new local-tax service on every access, unlike the cached services above.
        /// </summary>
        private IPurchaseEventServiceLocalTax TaxLocalService 
        {
            get { return Context.CreateService<IPurchaseEventServiceLocalTax>(false); }
        }

        /// <summary>
        /// Builds a finance-charge purchase, without saving it, for a new payment with a non-zero
        /// charge. It is dated as the payment, posted to trade creditors and given a memo with the
        /// card name and event id. It has one line for the charge amount on the finance-charge
        /// linked account, and its tax is worked out on the client from that account's linked tax
        /// code. Returns null in every other case.
        /// </summary>
        public IPurchaseEvent CreateFinanceChargeEvent()
        {
            IPurchaseEvent financechargeEvent = null;

            if (DataRecord != null && DataRecord.IsNew && DataRecord.FinanceCharge != 0)
            {
                financechargeEvent = PurchaseService.GetNewFinanceCharge();
                financechargeEvent.DateOccurred = DataRecord.DateOccurred.Date;
                financechargeEvent.AccountId = GetTradeCreditorsAccountId();
                // Example: card Supplier A with id 000123 gives "Finance Charge; Supplier A;
                // 000123"; an unsaved payment falls back to EventIdRead.
                financechargeEvent.Memo = string.Format("Finance Charge; {0}; {1}", DataRecord.Card.CardName, DataRecord.BusinessObject.EventId ?? EventIdRead);
                financechargeEvent.CategoryId = DataRecord.BusinessObject.CategoryId;

                // The category is FinanceChargeCategory's id, or null, when tracking is on and
                // required, and null in every other case.
                if (UseCategoryTracking && RequireCategory)
                {
                    financechargeEvent.CategoryId = FinanceChargeCategory == null ? (int?)null : FinanceChargeCategory.Id;
                }
                else
                {
                    financechargeEvent.CategoryId = null;
                }

                financechargeEvent.CardId = DataRecord.Card.Id;

                //Client Side Tax Calculation
                financechargeEvent.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)WindowID.PayBills));
                financechargeEvent.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));

                var line = PurchaseService.GetNewLine();
                line.Amount.Value = DataRecord.FinanceCharge;
                line.AccountId = GetFinanceChargeAccountId();
                financechargeEvent.Lines.Add(line);

                ITaxCode localTaxCode = null;
                // An account id of 0 skips the tax code lookup and leaves localTaxCode null for
                // the tax calculation.
                if (line.AccountId != 0)
                {
                    UIAccount account = AccountExtensionMethods.GetAccountByID(this, line.AccountId);
                    if (account != null)
                    {
                        localTaxCode = account.LinkedTaxCode.BusinessObject;
                    }
                }

                // Finds the new line's position in the event's lines, which SetTaxLocally needs.
                var index = (from l in financechargeEvent.Lines
                             where l == line
                             select financechargeEvent.Lines.IndexOf(l)).First();

                var taxCodeCache = Context.GetCachedItemMap<ITaxCode>();


                TaxLocalService.SetTaxLocally(financechargeEvent, index, localTaxCode, DataRecord.FinanceCharge, taxCodeCache);
            }

            return financechargeEvent;
        }

        /// <summary>
        /// Mirrors CreateFinanceChargeEvent but only writes the request fields into the container,
        /// for the container save path. isFinanceChargeRequired is set to false whenever the record
        /// is not new or the charge is zero.
        /// </summary>
        protected void PopulateFinanceChargeEventReqInfo(IPayBillContainer container)
        {
            if (DataRecord != null && DataRecord.IsNew && DataRecord.FinanceCharge != 0 &&
                container != null)
            {
                container.isFinanceChargeRequired = true;

                container.DateOccured = DataRecord.DateOccurred.Date;
                container.AccountId = GetTradeCreditorsAccountId();
                container.CardName = DataRecord.Card.CardName;
                container.Memo = string.Format("Finance Charge; {0}; {1}", DataRecord.Card.CardName, DataRecord.BusinessObject.EventId ?? EventIdRead);

                container.CategoryId = DataRecord.BusinessObject.CategoryId;
                if (UseCategoryTracking && RequireCategory)
                {
                    container.CategoryId = FinanceChargeCategory == null ? (int?)null : FinanceChargeCategory.Id;
                }
                else
                {
                    container.CategoryId = null;
                }

                //Client Side Tax Calculation
                container.CreatedByScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)WindowID.PayBills));
                container.IsTaxInclusiveOnScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
                container.LineAmount = DataRecord.FinanceCharge;
                container.LineAccountId = GetFinanceChargeAccountId();
            }
            else if (container != null)
            {
                container.isFinanceChargeRequired = false;
            }
        }

        /// <summary>
        /// Builds one discount purchase for each line in the payment's currency that requires a
        /// discount, for bills and orders alike. Each is wrapped in a helper that knows the source
        /// id and whether the source is an order. An empty list is returned when no card is chosen,
        /// and lines with a null purchase object or another line type add nothing.
        /// </summary>
        public IEnumerable<UIApplyPurchaseDiscountHelper> CreateDiscounts()
        {

            IList<UIApplyPurchaseDiscountHelper> discountList = new List<UIApplyPurchaseDiscountHelper>();
            
            if (DataRecord.Card == null)
            {
                return discountList;
            }

            string cardName = DataRecord.Card.CardName;
            var selectedCurrencyId = DataRecord.ForeignCurrencyId;
            
            // The currency filter compares nullable ids, so local lines (null) match a local
            // payment and foreign lines must match the payment's currency exactly.
            foreach (IUISourcePurchaseObjectDiscountLine line in DataRecord.Lines.Where(a => a.ForeignCurrencyId == selectedCurrencyId).OfType<IUISourcePurchaseObjectDiscountLine>().Where(x => x.DiscountRequired))
            {
                IPurchaseEvent discountEvent = null;
                string refNumber = "";
                if (line.LineType == PurchaseRegisterType.Bill)
                {
                    var purchaseObject = (UIPurchaseEvent)line.PurchaseObject;

                    if (purchaseObject != null)
                    {
                        discountEvent = PurchaseService.GetNewDiscount(purchaseObject.BusinessObject, line.DiscountTaken);
                        refNumber = purchaseObject.BusinessObject.EventId;
                    }
                }

                if (line.LineType == PurchaseRegisterType.Order)
                {
                    var purchaseObject = (UIPurchaseOrder)line.PurchaseObject;

                    if (purchaseObject != null)
                    {
                        discountEvent = PurchaseService.GetNewDiscount(purchaseObject.BusinessObject, line.DiscountTaken);
                        refNumber = purchaseObject.BusinessObject.EventId;
                    }
                }

                // Unsaved sources have no event id, so the memo uses the localized auto-increment
                // text after "Supplier A: Discounts on ".
                if (string.IsNullOrEmpty(refNumber))
                {
                    refNumber = Languages.Enum_Transactions_AutoIncrement;
                }

                if (discountEvent != null)
                {
                    discountEvent.Memo = string.Format("{0}: Discounts on {1}", cardName, refNumber);
                    discountEvent.DateOccurred = DataRecord.DateOccurred.Date;

                    //Client Side Tax Calculation
                    discountEvent.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)WindowID.PayBills));
                    discountEvent.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));

                    UIApplyPurchaseDiscountHelper discount = new UIApplyPurchaseDiscountHelper(discountEvent, line.PurchaseObject.Id,
                                                                                               line.LineType ==
                                                                                               PurchaseRegisterType.Order);
                    discount.SetContext(Context);
                    discount.InitHelper(DataRecord.Card.CardName);

                    discountList.Add(discount);
                }
            }

            return discountList;
        }

        /// <summary>
        /// Container-path counterpart of CreateDiscounts: instead of building events, it records
        /// the discount taken and the line type for each purchase id. The dictionary is reused and
        /// cleared, so repeated calls do not accumulate; two lines with the same purchase id make
        /// Add throw ArgumentException.
        /// </summary>
        protected void PopulateDiscountReqInfo(IPayBillContainer container)
        {
            if (DataRecord.Card == null)
            {
                return;
            }

            if (container.DiscountList == null)
            {
                container.DiscountList = new Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>>();
            }
            else
            {
                container.DiscountList.Clear();
            }

            // Discount Data
            if (container.CreatedByScreen.Key != EventPropertyKeys.CreatedByScreen)
            {
                container.CreatedByScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)WindowID.PayBills));
                container.IsTaxInclusiveOnScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
                container.CardName = DataRecord.Card.CardName;
            }

            container.DiscountCreatedByScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.CreatedByScreen,
                                                                                         new PropertyObject((int)WindowID.PriceRelatedToReturns));
            container.TransactionsAutoIncrement = Languages.Enum_Transactions_AutoIncrement;
            container.DateOccured = DataRecord.DateOccurred.Date;

            var selectedCurrencyId = container.PayBill.ForeignCurrencyId;

            foreach (IUISourcePurchaseObjectDiscountLine uiLine in DataRecord.Lines.Where(a => a.ForeignCurrencyId == selectedCurrencyId).OfType<IUISourcePurchaseObjectDiscountLine>().Where(x => x.DiscountRequired))
            {
                var purchaseId = ((UIPayBillEventLineInput)uiLine).PurchaseId;
                var pair = new KeyValuePair<decimal, PurchaseRegisterType>(uiLine.DiscountTaken, uiLine.LineType);
                
                container.DiscountList.Add(purchaseId, pair);
            }
        }

        /// <summary>
        /// Clears every applied amount, the finance charge and the totals in both currencies, and
        /// drops the currency and rate, leaving a local-currency payment of zero. Does nothing
        /// before the record is loaded.
        /// </summary>
        public void ResetCurrency(IList<IUIPayBillEventLine> lines)
        {
            if (!IsDataRecordLoaded)
            {
                return;
            }

            foreach (var line in lines)
            {
                line.AppliedAmount = 0m;
                line.AppliedAmountForeign = 0m;
            }

            DataRecord.FinanceCharge = 0m;
            DataRecord.FinanceChargeForeign = 0m;
            DataRecord.AmountPaid = 0m;
            DataRecord.AmountPaidForeign = 0m;
            DataRecord.ForeignCurrencyId = null;
            DataRecord.ForeignCurrencyCode = null;
            DataRecord.CurrencyExchangeRate = null;
        }

        /// <summary>
        /// Works only on new, non-reversal payments, in the payment's current currency.
        /// </summary>
        public void PayAll(IList<IUIPayBillEventLine> lines)
        {
            if(!DataRecord.IsNew || DataRecord.IsReversal)
            {
                return;
            }

            if (!IsCurrentCurrencyForeign)
            {
                PayAllLocal(lines);
            }
            else
            {
                PayAllForeign(lines);
            }
        }

        /// <summary>
        /// Each open bill gets its full owed amount (null counts as 0), the finance charge is
        /// zeroed, and AmountPaid is then reduced by OutOfBalance. Example: AmountPaid 100 with
        /// OutOfBalance -200 ends at 300.
        /// </summary>
        private void PayAllLocal(IList<IUIPayBillEventLine> lines)
        {
            // Status is compared with the localized open-bill text, not with a status code.
            foreach (var line in lines.Where(x => x.Status == Languages.Enum_PurchaseRegisterStatus_OpenBill))
            {
                line.AppliedAmount = line.TotalOwed.GetValueOrDefault();
                DataRecord.FinanceCharge = 0m;
            }

            DataRecord.AmountPaid -= DataRecord.OutOfBalance;
        }

        /// <summary>
        /// Foreign counterpart of PayAllLocal, using the foreign owed amounts, foreign finance
        /// charge and OutOfBalanceForeign.
        /// </summary>
        private void PayAllForeign(IList<IUIPayBillEventLine> lines)
        {
            foreach (var line in lines.Where(x => x.Status == Languages.Enum_PurchaseRegisterStatus_OpenBill))
            {
                line.AppliedAmountForeign = line.TotalOwedForeign.GetValueOrDefault(0m);
                DataRecord.FinanceChargeForeign = 0m;
            }

            DataRecord.AmountPaidForeign -= DataRecord.OutOfBalanceForeign;
        }

        /// <summary>
        /// Asks the context for the card's event summaries and balances and fills the four fields
        /// through ref. It reads DataRecord.Account.Id, so an account must be set whenever a card
        /// is.
        /// </summary>
        public void InitPurgeTransaction()
        {
            if (DataRecord.Card != null)
            {
                Context.InitBaseBusinessEventSummary(DataRecord.IncludeClosedLines, DataRecord.Card.Id, DataRecord.IsReversal, DataRecord.Account.Id,
                                 ref _ibaseBusinessEventSummaryDetail, ref _outStandingAmount, ref _totalAmountDue, ref _lastEventIdRead);
            }
        }

        /// <summary>
        /// The outstanding amount is reported only when the user has chosen to be warned that the
        /// supplier owes them; otherwise 0 is returned.
        /// </summary>
        public decimal GetOutstandingAmount()
        {
            if (DataRecord.Card != null && UserPreferences != null && UserPreferences.WarnIfSupplierOwesMe)
            {
                return _outStandingAmount;    
            }
            return 0m;
        }

        public decimal GetTotalAmountDue()
        {
            if (DataRecord.Card == null)
            {
                return 0m;
            }
            return _totalAmountDue;
        }

        /// <summary>
        /// True when at least one bill line is open.
        /// </summary>
        public bool CanAutoApply()
        {
            return DataRecord.Lines.Count(x => x.LineType == PurchaseRegisterType.Bill
                && x.StatusCode == PurchaseRegisterStatus.OpenBill) > 0;
        }

        /// <summary>
        /// Asks the context to apply the card's outstanding debits as of today, then tells the user
        /// whether that worked.
        /// </summary>
        public void AutoApplyOutstandingAmounts()
        {
            if (DataRecord.Card == null)
            {
                return;
            }

            var success = Context.AutoApplyToPurchaseDebit(DataRecord.Card.Id, DateUtility.TodayForClient());

            MessageBoxAlert.Show(MessageBoxAlertType.Alert,
                success ? Languages.PayBill_ApplyDebits : Languages.PayBill_UnableToApplyDebits);
        }

        /// <summary>
        /// Lists each address name with its localized text, then removes the cheque-name entry by
        /// matching both its key and its text.
        /// </summary>
        public List<KeyValuePair<AddressNames, string>> GetAddressNamesList()
        {
            List<KeyValuePair<AddressNames, string>> dropDownList = new List<KeyValuePair<AddressNames, string>>();
            foreach (AddressNames value in Enum.GetValues(typeof(AddressNames)))
            {
                dropDownList.Add(new KeyValuePair<AddressNames, string>(value, value.GetLocalisedText(ProductProfile)));
            }
            // remove unnecessary ChequeName option
            dropDownList.Remove(
                new KeyValuePair<AddressNames, string>(AddressNames.ChequeName, AddressNames.ChequeName.GetLocalisedText(ProductProfile)));
            return dropDownList;
        }

        public List<KeyValuePair<UIDocumentAction, string>> GetRemittanceMethodTypeList()
        {
            List<KeyValuePair<UIDocumentAction, string>> dropDownList = new List<KeyValuePair<UIDocumentAction, string>>();
            foreach (UIDocumentAction value in Enum.GetValues(typeof(UIDocumentAction)))
            {
                dropDownList.Add(new KeyValuePair<UIDocumentAction, string>(value, value.GetLocalisedText(ProductProfile)));
            }
            return dropDownList;
        }

        /// <summary>
        /// The default memo is the localized payment text with the card name; a supplier card's own
        /// buying memo replaces it when that memo is not empty.
        /// </summary>
        public void UpdateMemo()
        {
            if (DataRecord == null || DataRecord.Card == null)
            {
                return;
            }

            var newMemo = String.Format(Languages.PayBill_Payment_Memo, DataRecord.Card.CardName);
            var supplier = DataRecord.CardEntity.BusinessObject as ISupplier;
            if (supplier != null && !String.IsNullOrEmpty(supplier.BuyingDetails.Memo))
            {
                newMemo = supplier.BuyingDetails.Memo;
            }
            DataRecord.Memo = newMemo;
        }

        /// <summary>
        /// Sums the discounts already recorded on the payment's bills and orders, in local or
        /// foreign currency. Example: bills 5.00 and orders 3.00 give 8.00; a null or zero result
        /// from either service call adds nothing, so no discounts give 0.
        /// </summary>
        public decimal? GetTotalDiscountAmountOnEdit(bool isForeign)
        {
            decimal? retVal = 0m;

            // Check Discounts for PurchaseEvents
            var purchaseIds = DataRecord.Lines.OfType<UIPayBillToPurchaseEventLine>().Select(x => x.PurchaseId).ToList();

            if (purchaseIds.Any())
            {
                var discountAmount = isForeign ? PurchasesPresentationService.GetPurchaseEventDiscountAmountForeign(purchaseIds) : PurchasesPresentationService.GetPurchaseEventDiscountAmount(purchaseIds);

                if (discountAmount.HasValue && discountAmount != 0)
                {
                    retVal = discountAmount;
                }
            }

            // Check Discounts for PurchaseOrders
            var purchaseOrderIds = DataRecord.Lines.OfType<UIPayBillToPurchaseOrderLine>().Select(x => x.PurchaseId).ToList();
            if (purchaseOrderIds.Any())
            {
                var discountAmount = isForeign ? PurchasesPresentationService.GetPurchaseOrderDiscountAmountForeign(purchaseOrderIds) : PurchasesPresentationService.GetPurchaseOrderDiscountAmount(purchaseOrderIds);

                if (discountAmount.HasValue && discountAmount != 0)
                {
                    retVal = retVal + discountAmount;
                }
            }

            return retVal;
        }

        public void CalculateGainOrLossAmount()
        {
            DataRecord.CalculateGainOrLossAmount(Context.DefaultAccounts, ObjectService);
        }

        /// <summary>
        /// Loads the next id on first read. It stays null while no account is set, because
        /// LoadNextEventId returns early.
        /// </summary>
        public string EventIdRead
        {
            get
            {
                if (_lastEventIdRead == null)
                {
                    LoadNextEventId();
                }

                return _lastEventIdRead;
            }
        }

        /// <summary>
        /// Prefers the next id precomputed in the container; only when that is absent is the object
        /// service asked, for the reversal sequence or the account's sequence.
        /// </summary>
        private void LoadNextEventId()
        {
            if (DataRecord.Account == null)
            {
                return;
            }

            var container = Context.GetContainerObject();

            if (container != null)
            {
                _lastEventIdRead = container.NextEventId;
            }

            if (_lastEventIdRead == null)
            {
                _lastEventIdRead = DataRecord.IsReversal ?
                    ObjectService.GetNextReversalEventId() :
                    ObjectService.GetNextEventId(DataRecord.Account.Id);
            }
        }

        /// <summary>
        /// Unlike LoadNextEventId, the container's next id is used only when the container was
        /// built for this record's account; otherwise the service supplies one.
        /// </summary>
        public void SetNewEventId(UIPayBillEvent dataRecord)
        {
            if (dataRecord.Account == null)
            {
                return;
            }

            var container = (Context as IUIContainerContext<IPayBillContainer>).GetContainerObject();

            if (container.AccountId != null && container.AccountId == dataRecord.Account.Id)
            {
                _lastEventIdRead = container.NextEventId;
            }
            else
            {
                _lastEventIdRead = dataRecord.IsReversal ? 
                    ObjectService.GetNextReversalEventId() : 
                    ObjectService.GetNextEventId(dataRecord.Account.Id);
            }
        }

        /// <summary>
        /// The public constructor uses the default helper and alert, loads data on a background
        /// worker and subscribes to purchase events. The internal constructor takes the helper and
        /// alert from its caller and does none of that.
        /// </summary>
        public PayBillController()
            : this(new UIPayBillEventHelper(), new MessageBoxAlert())
        {
            LoadDataOnBackgroundWorker = true;
            _isDirty = false;
            SetupSubscriptions();
        }

        internal PayBillController(IUIPayBillEventHelper helper, IMessageBoxAlert alert)
        {
            FinanceChargeCategory = null;
            _helper = helper;
            _alert = alert;
        }

        /// <summary>
        /// On the first call, or when the account changes, the event id is cleared because
        /// numbering is kept per account. Nothing is done while no account is set.
        /// </summary>
        public void AccountChanged()
        {
            if (DataRecord.Account != null && (!_currentAccountId.HasValue || DataRecord.Account.Id != _currentAccountId))
            {
                DataRecord.EventId = null;
                _lastEventIdRead = null;
                _currentAccountId =  DataRecord.Account.Id;
            }
        }

        #region IAddEditController<IPayment> Members
        protected int _savedId;
        protected int savedCardId;
        protected string savedEventId;

        public int SavedId
        {
            get { return _savedId; }
        }

        /// <summary>
        /// A payment with no UID gives an all-default Guid.
        /// </summary>
        public Guid SavedUid { get { return DataRecord.BusinessObject.UID ?? new Guid(); } }

        public int SavedCardId
        {
            get { return savedCardId; }
        }

        public string SavedEventId
        {
            get { return savedEventId; }
        }

        public LayoutType SavedLayoutType
        {
            get { return LayoutType.Purchases; } 
        }

        /// <summary>
        /// Updates the document action of one purchase; ids of 0 or less are ignored.
        /// </summary>
        public void SetDocumentAction(DocumentAction documentAction, int purchaseId)
        {
            if (PurchaseService != null && purchaseId > 0)
            {
                PurchaseService.UpdateDocumentAction(new []{purchaseId}, documentAction);
            }
        }
        #endregion

        #region Prints
        public VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseStatus FormPurchaseStatus
        {
            get { return VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseStatus.Bill; }
        }

        public string SupplierFormName
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Each discount appends its own print entry, while a finance charge overwrites the single
        /// finance-charge entry. A missing card id is stored as 0.
        /// </summary>
        private void SetPurchasesPrintInfo(IPurchaseEvent insertedPurchase, bool setDiscountsInfo)
        {
            if (setDiscountsInfo)
            {
                if (_printDiscounts == null)
                {
                    _printDiscounts = new List<PurchasesControllerPrintHelper>();
                }

                var discountHelper = new PurchasesControllerPrintHelper
                    {
                        SavedId = insertedPurchase.Id,
                        SavedCardId = insertedPurchase.CardId != null ? insertedPurchase.CardId.Value : 0,
                        SavedEventId = insertedPurchase.EventId
                    };

                _printDiscounts.Add(discountHelper);

                return;
            }

            if (_printFinanceCharges == null)
            {
                _printFinanceCharges = new PurchasesControllerPrintHelper();
            }

            _printFinanceCharges.SavedId = insertedPurchase.Id;
            _printFinanceCharges.SavedCardId = insertedPurchase.CardId != null ? insertedPurchase.CardId.Value : 0;
            _printFinanceCharges.SavedEventId = insertedPurchase.EventId;
        }
        #endregion

        /// <summary>
        /// Credits to receive and purchases received in full are never purge transactions.
        /// Otherwise the creating screen is looked up first in the container's state summary, then
        /// in the summaries loaded by InitPurgeTransaction, and the result is whether that screen
        /// marks a purge transaction. Finding no summary gives false.
        /// </summary>
        public bool IsPurgeTransaction(PurchaseRegisterStatus status, int businessEventId)
        {
            switch (status)
            {
                case PurchaseRegisterStatus.CreditToReceive:
                    return false;
                case PurchaseRegisterStatus.ReceivedInFull:
                    return false;
            }

            int? createdByScreenWindowId = null;
            bool foundCreatedByScreen = false;


            if (Context is IPayBillContext)
            {
                var container = ((Context as IUIContainerContext<IPayBillContainer>)).GetContainerObject();

                if (container != null && container.PurchaseEventStateSummary != null)
                {
                    var ibaseBusinessEvtSummary = container.PurchaseEventStateSummary.FirstOrDefault(x => x.Id == businessEventId);

                    if (ibaseBusinessEvtSummary != null)
                    {
                        createdByScreenWindowId = ibaseBusinessEvtSummary.CreatedByScreen;
                        foundCreatedByScreen = true;
                    }
                }
            }

            if (!foundCreatedByScreen)
            {

                if (_ibaseBusinessEventSummaryDetail != null)
                {
                    var ibaseSummary = _ibaseBusinessEventSummaryDetail.Where(x => (x != null && x.Id == businessEventId)).ToList().FirstOrDefault(x => x!=null && x.Id == businessEventId);

                    if (ibaseSummary != null)
                    {
                        createdByScreenWindowId = ibaseSummary.CreatedByScreen;
                    }
                }
            }

            return createdByScreenWindowId != null && ((WindowID)createdByScreenWindowId).IsPurgeTransaction();
        }

        // these need to match what RF is expecting
        private UIPrintChequesFilter PrintChequesFilter
        {
            // Builds a filter bound to the context and lets the session store update it with the
            // saved cheque print settings; a new filter is created on each read.
            get
            {
                var newItem = new UIPrintChequesFilter();
                newItem.SetContext(Context);

                return SessionStore.GetUpdatedIUIObject(StoreKeys.PrintChequesSettings, newItem);
            }
        }

        private UIPrintAdvicesFilter PrintAdviceFilter
        {
            // Same pattern as the cheque filter, for the saved remittance advice print settings.
            get
            {
                var newItem = new UIPrintAdvicesFilter();
                newItem.SetContext(Context);
                return SessionStore.GetUpdatedIUIObject(StoreKeys.PrintAdvicesSettings, newItem);
            }
        }

        public UIFormTemplateDefinition GetChequesFormDefinition
        {
            get
            {
                // Uses the form saved in the cheque print settings, or else the first cheque form
                // template.
                return PrintChequesFilter != null && PrintChequesFilter.SelectedFormforCheque != null ? PrintChequesFilter.SelectedFormforCheque :
                       new UIFormTemplateDefinition(RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Cheques).FirstOrDefault());
            }
        }

        public UIFormTemplateDefinition GetAdviceFormDefinition
        {
            get
            {
                // Uses the saved advice form, or else the first remittance advice template in the
                // e-invoice subcategory.
                return PrintAdviceFilter != null && PrintAdviceFilter.FormTemplateDefinition != null ? PrintAdviceFilter.FormTemplateDefinition :
                       new UIFormTemplateDefinition(RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.RemittanceAdvices, FormSubCategories.Einvoice).FirstOrDefault());
            }
        }

        public int? CardIdFromProposedRule
        {
            // Parameter 0 must be a bank feed statement line and the flag at parameter 2 must be
            // true for the rule's matched card id to be returned; otherwise null.
            get
            {
                var includeRule = EntInfo.GetParameter<bool>(2);
                var uiBankFeedStatementLine = (UIBankFeedStatementLine)((object[])EntInfo.Parameters)[0];

                if (uiBankFeedStatementLine == null)
                {
                    return null;
                }

                if (!includeRule)
                {
                    return null;
                }

                return uiBankFeedStatementLine.MatchedCardIdInRule;
            }
        }

        /// <summary>
        /// Works only once the payment exists, using a saved record's own id or the id the context
        /// stored after a new save; otherwise nothing happens. One copy, with the stub on top and
        /// for the record's account, is previewed or printed with the selected cheque form.
        /// </summary>
        public void PrintPreviewCheque(bool showPreview)
        {
            if (!DataRecord.IsNew ||
                Context.SavedPayBillId != null)
            {
                var payBillId = !DataRecord.IsNew ? DataRecord.Id : (int)Context.SavedPayBillId;

                var parameters = new List<FormPrintingParams>
                {
                    new FormChequeParams
                    {
                        RecordId = payBillId,
                        NoOfCopies = 1,
                        AccountId = DataRecord.Account.Id,
                        Layout = ChequeLayout.StubTop
                    }
                };
                if (showPreview)
                {
                    RFFactory.GetFormsFactory().ShowFormPreview(GetChequesFormDefinition.BusinessObject, parameters.ElementAt(0));
                }
                else
                {
                    RFFactory.GetFormsFactory().PrintForms(GetChequesFormDefinition.BusinessObject, parameters);
                }
            }
           return ;
        }

        /// <summary>
        /// Same saved-id rule as cheques: one copy of the remittance advice is previewed or printed
        /// with the selected advice form.
        /// </summary>
        public void PrintPreviewAdvice(bool showPreview)
        {
            if (!DataRecord.IsNew ||
                Context.SavedPayBillId != null)
            {
                var payBillId = !DataRecord.IsNew ? DataRecord.Id : (int)Context.SavedPayBillId;

                var parameters = new List<FormPrintingParams>
                {
                    new FormPrintingParams
                    {
                        RecordId = payBillId,
                        NoOfCopies = 1,
                    }
                };
                if (showPreview)
                {
                    RFFactory.GetFormsFactory().ShowFormPreview(GetAdviceFormDefinition.BusinessObject, parameters.ElementAt(0));
                }
                else
                {
                    RFFactory.GetFormsFactory().PrintForms(GetAdviceFormDefinition.BusinessObject, parameters);
                }
            }
            return;
        }

        /// <summary>
        /// Uses the container's flag for the container's payment; any other payment counts when its
        /// approved-reconciled status includes the ApprovedMatch flag.
        /// </summary>
        public bool IsApprovedMatchTransaction(UIPayBillEvent busEvent)
        {
            if (busEvent == null)
            {
                return false;
            }

            var container = Context.GetContainerObject();

            if (busEvent.Id == container.PayBill.Id)
            {
                return container.IsApprovedMatchTransaction;
            }
            return
                Context.CreateService<IPresentationService>(false)
                .GetBusinessEventApprovedReconciledStatus(busEvent.Id)
                .HasFlag(BusinessEventApprovedReconciledStatus.ApprovedMatch);
        }

        /// <summary>
        /// Pays the line in full and adds that line's total to the payment amount, so a payment of
        /// several bills pays their sum.
        /// </summary>
        public void ApplyPaymentToLine(UIOpenPurchaseItem openPurchaseItem)
        {
            IUIPayBillEventLine items = DataRecord.Lines.FirstOrDefault(x => x.PurchaseId == openPurchaseItem.Id);
            if (items != null)
            {
                if (items.TotalOwed.HasValue)
                {
                    items.AppliedAmount = items.TotalOwed.Value;
                    DataRecord.AmountPaid += items.TotalOwed ?? 0m;

                    // Foreign lines also get their foreign balance applied and added to the
                    // foreign total, alongside the local amounts above.
                    if (items.IsForeignPayment)
                    {
                        items.AppliedAmountForeign = items.TotalOwedForeign ?? 0m;
                        DataRecord.AmountPaidForeign += items.TotalOwedForeign ?? 0m;
                    }
                }
            }
        }

        /// <summary>
        /// Only for a new payment with a business object. It resets the container with the reset
        /// status on so the lines reload, then applies the amounts kept from before. The finally
        /// block resets again and turns the status off, even if the refresh throws.
        /// </summary>
        public void RefreshLinesList()
        {
            if (DataRecord == null || !DataRecord.IsNew || DataRecord.BusinessObject == null)
            {
                return;
            }

            var context = Context;
            if (context == null)
            {
                return;
            }

            try
            {
                context.ResetContainer();
                context.ResetContainerStatus = ContextResetStatus.On;

                var linesWithAmounts = GetLinesWithAmounts();

                DataRecord.RefreshLines(linesWithAmounts);
            }
            finally
            {
                context.ResetContainer();
                context.ResetContainerStatus = ContextResetStatus.Off;
            }
        }

        /// <summary>
        /// Keeps lines with any non-zero applied or discount amount in either currency, so
        /// RefreshLinesList can carry them through the reload.
        /// </summary>
        public IList<IUIPayBillEventLine> GetLinesWithAmounts()
        {
            return DataRecord.Lines
                .Where(l => l.AppliedAmount != 0
                            || l.DiscountAmount != 0
                            || l.AppliedAmountForeign != 0
                            || l.DiscountAmountForeign != 0).ToList();
        }

        /// <summary>
        /// Matches kept lines to the reloaded ones by purchase id and skips lines that no longer
        /// exist. Only the current currency's amounts are copied; for example, a local payment
        /// restores AppliedAmount and DiscountAmount and ignores the foreign pair.
        /// </summary>
        public void RestoreLinesWithAmounts(IList<IUIPayBillEventLine> linesWithAmounts)
        {
            if (DataRecord.Lines != null)
            {
                linesWithAmounts.ForEach(lineWithAmount =>
                    {
                        var line = DataRecord.Lines.FirstOrDefault(l => l.PurchaseId == lineWithAmount.PurchaseId);
                        if (line == null)
                        {
                            return;
                        }
                        if (!IsCurrentCurrencyForeign)
                        {
                            line.AppliedAmount = lineWithAmount.AppliedAmount;
                            line.DiscountAmount = lineWithAmount.DiscountAmount;
                        }
                        else
                        {
                            line.AppliedAmountForeign = lineWithAmount.AppliedAmountForeign;
                            line.DiscountAmountForeign = lineWithAmount.DiscountAmountForeign;
                        }
                    });
            }
        }

        /// <summary>
        /// Refreshes the lines when purchases are entered for this payment's card, and ignores
        /// events for other cards. Any exception, including one raised when the record has no card,
        /// is caught and discarded.
        /// </summary>
        private void SetupSubscriptions()
        {
            _subscription = UIContext.EventPublisher.GetEvent<VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher.IEnterPurchasesPublishEvent>().Subscribe(delegate(IEnterPurchasesPublishEvent publishEvent)
            {
                try
                {
                    if (publishEvent.CardId != DataRecord.Card.Id)
                    {
                        return;
                    }
                    RefreshLinesList();
                }
                catch (Exception)
                {
                }
            });
        }

        IDisposable _subscription;
        /// <summary>
        /// Releases the purchase-event subscription after base disposal, so this controller stops
        /// receiving refreshes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _subscription.Dispose();
        }
    }
}
