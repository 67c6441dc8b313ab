/*
 * Drives the screen that records a refund received against a purchase debit, where a purchase has
 * been overpaid and the supplier owes money back. A new record is built from the purchase event id
 * passed in the entry parameters: an account, a default line, the card and the outstanding
 * negative balance are filled in. A stored record is loaded through the context container, and in
 * reversal mode its amount is negated. Before saving, the edited business object is placed into
 * the settle container. The used date and account are remembered in the session store for the next
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Utilities.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Controllers.Utils.PaymentDetails;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.ValidationRule.Rules.Events;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums.Purchases;
using Entities = VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases {
    public class SettleReturnsAndDebitsController : BaseControllerEvent<IIntReceiveRefundEventService, Entities.IReceiveRefundEvent, Model.Facades.Events.UIReceiveRefundEventList, UIReceiveRefundEvent> {

        #region Properties
        /// <summary>
        /// Account to preselect on the next new record, kept in the session store; setting null
        /// removes the key, so the next record falls back to the undeposited-funds or
        /// bank/liability defaults.
        /// </summary>
        public int? LastUsedAccountId
        {
            get { return SessionStore.GetInt(StoreKeys.Purchasing_SettleReturnsAndDebits_DefaultAccountId); }
            set
            {
                if (value.HasValue)
                {
                    SessionStore.SetInt(StoreKeys.Purchasing_SettleReturnsAndDebits_DefaultAccountId, value.Value);
                }
                else
                {
                    SessionStore.ClearKey(StoreKeys.Purchasing_SettleReturnsAndDebits_DefaultAccountId);
                }
            }
        }

        public DateTime LastUsedDateOccurred
        {
            // Defaults to today's date for the client when nothing was stored yet.
            get { return SessionStore.GetDateTime(StoreKeys.Purchasing_SettleReturnsAndDebits_DateOccurred, DateUtility.TodayForClient()); }
            set { SessionStore.SetDateTime(StoreKeys.Purchasing_SettleReturnsAndDebits_DateOccurred, value); }
        }

        public new ISettleReturnsAndDebitsContext Context {
            get {
                // When the base context is not already the settle-specific type, each access wraps
                // it in a new SettleReturnsAndDebitsContext.
                return (base.Context as ISettleReturnsAndDebitsContext) ?? new SettleReturnsAndDebitsContext(base.Context);
            }
        }
        #endregion

        public override Entities.IReceiveRefundEvent GetNewItem() {
            // A new record expects the first entry parameter to be the purchase event id, unboxed
            // as int.
            var purchaseEventId = (int) EntInfo.Parameters[0];
            var returnEvent = Context.GetNewContainerObjectByPurchaseEventId(purchaseEventId);
            if (returnEvent != null) return returnEvent.ReceiveRefundEvent;
            throw new HuxleyUIException(UIExceptionCode.DataOperationError);
        }

        public override Entities.IReceiveRefundEvent GetDataObject() {
            if (EntInfo.Id == null) return null;
            var id = Convert.ToInt32(EntInfo.Id);
            // Reversal mode reads through a separate reversal container, so the same id gives a
            // different object than in normal edit mode.
            var container = InReversalMode ? Context.GetReversalContainerObjectById(id) : Context.GetContainerObject(id);
            if (container == null || container.ReceiveRefundEvent == null) throw new HuxleyUIException(UIExceptionCode.DataOperationError);
            // Business rules are injected into the context only when the container carries a
            // validation rule.
            if (container.EventValidationRule != null) Context.InjectBussinessRules(container);
            return container.ReceiveRefundEvent;
        }

        #region Override Methods
        protected override void OnAfterDataRecordCreated(UIReceiveRefundEvent dataRecord) {
            // Parameters[0] is read further down as the purchase event id, so at least one
            // parameter is required.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Count() < 1)
                throw new ArgumentException("EntInfo: Need to pass an IUIPurchaseRegister object.");

            //Data record
            dataRecord.EventId = null;
            //this stores the business object next event id
            var container = Context.GetContainerObject();
            // Prefers the next event id already held by the container and asks the service only
            // when that is null; EventIdRead returns this value until a record is loaded.
            _lastEventIdRead = container.NextEventId ?? ObjectService.GetNextEventId();
            dataRecord.DateOccurred = LastUsedDateOccurred;
            var accountId = LastUsedAccountId;
            // Order of account choice: the last used account from the session, then the
            // undeposited-funds default when the company groups money that way, then the fallbacks
            // below.
            if (!accountId.HasValue && GroupMoneyWithUndepositedFunds && DefaultUndepositedFundsAccount != null) {
                accountId = DefaultUndepositedFundsAccount.Id;
            }
            if (accountId.HasValue) {
                var service = Context.CreateService<IAccountService>();
                // An account id that no longer resolves leaves Account null, which triggers the
                // fallback search below.
                dataRecord.Account = ConstructUIModel<IAccount, UIAccount>(service.GetItemById(accountId.Value));
                SetupUIModel(dataRecord.Account);
            }

            // provide fallback if the default account id provided above is invalid
            if (dataRecord.Account == null) {
                // The lookup excludes journal control accounts; the first active Bank account
                // wins, and an active Liability account is used only if no bank account is found.
                using (var accountLookupController = ConstructController<AccountLookupController>()) {
                    accountLookupController.AccListType = AccountListType.WithOutJournalControlAccounts;

                    // Select the first Bank account type by default.
                    dataRecord.Account = accountLookupController.GetDefaultAccount(account => account.SubType == SubAccountType.Bank && !account.IsInactiveAccount);

                    // Select the first Liability account type by default.
                    if (dataRecord.Account == null)
                        dataRecord.Account = accountLookupController.GetDefaultAccount(account => account.SubType == SubAccountType.Liability && !account.IsInactiveAccount);
                }
            }

            AddDefaultLine(dataRecord, container.RefundEventLine);
            // The container's linked purchase is used when present; otherwise the event is fetched
            // by the id in Parameters[0].
            var originalEvent = container.LinkedPurchase ?? this.GetPurchaseEventByID((int)EntInfo.Parameters[0]);
            if (originalEvent == null) throw new HuxleyUIException(UIExceptionCode.DataOperationError);
            var card = new UICard(container.PurchaseCard);
            SetupUIModel(card);
            dataRecord.BusinessObject.CardId = card.Id;
            dataRecord.InjectCardObject(card);
            // Memo is the card name followed by ": Debit from " and the purchase's event id.
            dataRecord.Memo = card.CardName + ": Debit from " + originalEvent.EventId;
            dataRecord.CategoryId = originalEvent.CategoryId;
            dataRecord.PurchaseEventId = originalEvent.Id;

            if (originalEvent.ForeignCurrencyId != null) {
                // Outstanding balance is amount plus tax minus paid to date, negated so an
                // overpayment becomes a positive refund; for example 500 + 50 - 600 = -50 gives
                // 50. The same figure becomes MaxAmount.
                var paidAmountForeign = ((originalEvent.AmountForeign ?? decimal.Zero) + originalEvent.EffectiveTaxAmountForeign - originalEvent.PaidToDateForeign) * -1M;
                dataRecord.ReceivedAmountForeign = _maxAmount = paidAmountForeign;
                ICurrencyLookup currencyLookup;
                Context.TryGetLookupObject(originalEvent.ForeignCurrencyId.Value, out currencyLookup);
                // With no currency lookup the rate is 1; otherwise the home amount is the foreign
                // amount divided by the manual rate, e.g. 50 / 1.25 = 40.
                var manualExchangeRate = currencyLookup == null ? 1 : currencyLookup.ManualExchangeRate;
                dataRecord.ReceivedAmount = paidAmountForeign/manualExchangeRate;

                dataRecord.ForeignCurrencyId = originalEvent.ForeignCurrencyId;
                dataRecord.ForeignCurrencyCode = originalEvent.ForeignCurrencyCode;
                // The purchase's own exchange rate is kept separately from the manual rate applied
                // to this refund.
                dataRecord.OriginalDebitCurrencyExchangeRate = originalEvent.CurrencyExchangeRate;
                dataRecord.CurrencyExchangeRate = manualExchangeRate;
            }
            else {
                // Home-currency case uses the same balance formula; the Value reads assume the
                // purchase has amount, tax and paid-to-date set.
                var paidAmount = (originalEvent.Amount.Value + originalEvent.EffectiveTaxAmount.Value - originalEvent.PaidToDate.Value) * -1M;
                dataRecord.ReceivedAmount = _maxAmount = paidAmount;
            }

            if (dataRecord.Card != null) {
                var supplier = dataRecord.CardEntity.BusinessObject as ISupplier;
                // Supplier refund banking details are copied only when the supplier has a payment
                // method other than None.
                if (supplier != null && supplier.RefundDetails != null && supplier.RefundDetails.PaymentMethodId != (int)PmtMethod.None) {
                    dataRecord.BusinessObject.PaymentBankingDetails = supplier.RefundDetails;
                }
            }

            dataRecord.IsEditPaymentMethodAllowed = true;

        }

        protected override void OnAfterLoadReversal(UIReceiveRefundEvent original) {
            // A reversal takes the original amount with the opposite sign, gets a fresh event id
            // and a memo naming the original event and card.
            DataRecord.ReceivedAmount = original.ReceivedAmount * -1;
            DataRecord.EventId = null;
            _lastEventIdRead = ObjectService.GetNextEventId();
            DataRecord.Memo = string.Format(Languages.Event_ReversalMemoText, original.EventId, original.Card.CardName);
            // Payment method cannot be edited on a reversal; the original's banking details are
            // carried over as they were.
            DataRecord.IsEditPaymentMethodAllowed = false;
            DataRecord.BusinessObject.PaymentBankingDetails = original.BusinessObject.PaymentBankingDetails;
        }

        protected override void OnAfterDataRecordLoaded(UIReceiveRefundEvent dataRecord) {
            var container = Context.GetContainerObject();
            if (container != null) {
                if (container.PaymentMethod != null) {
                    // Payment method and card come from the container and are injected as UI
                    // objects so the record shows them without another lookup.
                    var uiObject = new UIPaymentMethod(container.PaymentMethod);
                    SetupUIModel(uiObject);
                    dataRecord.InjectPaymentMethodObject(uiObject);
                }
                if (container.PurchaseCard != null) {
                    var uiObject = new UICard(container.PurchaseCard);
                    SetupUIModel(uiObject);
                    dataRecord.InjectCardObject(uiObject);
                }
            }
            // Editing is blocked when transactions are locked or the record is not financially
            // editable; the second check still applies when company preferences are null.
            if (TransactionsCantBeChanged || !LocalIsFinanciallyEditable) {
                dataRecord.IsEditPaymentMethodAllowed = false;
            }
            else
            {
                dataRecord.IsEditPaymentMethodAllowed = true;
            }
        }

        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject) {
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);
            var objectToSave = uiObjectToSave as UIReceiveRefundEvent;
            if (objectToSave == null) return;

            // Supplier refund details are written back only when the user asked for it and payment
            // details exist, after the base save has run.
            if (objectToSave.UpdateCustomerPaymentDetails && objectToSave.PaymentDetails != null) {
                this.UpdateSupplierRefundDetails(objectToSave.Card.Id, objectToSave);
            }
        }

        protected override void SaveChangesOnAfterSaveSuccess() {
            base.SaveChangesOnAfterSaveSuccess();
            // Only the date part is stored, so the next new record starts at midnight of that day.
            LastUsedDateOccurred = DataRecord.DateOccurred.Date;
            LastUsedAccountId = DataRecord.Account.Id;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results) {
            base.SetContainerWithObjectsToProcess(container, results);
            var matchingOrderContainer = container as ISettleReturnsAndDebitsContainer;
            if (matchingOrderContainer == null) return;
            // The container is filled only once, only for the settle container type, and only when
            // the record can be saved; local validation results are then appended to the shared
            // result list.
            if (matchingOrderContainer.ReceiveRefundEvent != null) return;
            if (!DataRecord.CanPerformSave) return;
            matchingOrderContainer.ReceiveRefundEvent = DataRecord.BusinessObject;
            var uiObjectLocal = DataRecord as IUIValidatableLocal;
            if (uiObjectLocal != null) results.AddRange(uiObjectLocal.ValidationResultsLocal());
        }
        #endregion

        private void AddDefaultLine(UIReceiveRefundEvent dataRecord, IReceiveRefundForPurchaseEventLine line) {
            // Uses the container's line when it has one, otherwise a new line from the service;
            // its account is set to the liability tracking payables default when that is
            // configured.
            if (line == null) line = ObjectService.GetNewEventLine();
            if (DefaultLiabilityTrackingPayablesAccount != null)
                line.AccountId = DefaultLiabilityTrackingPayablesAccount.Id;
            line.Description = "";
            var lineUI = new UIReceiveRefundEventLine(line);
            // The line needs the context and the service as validator before it is added to the
            // record.
            lineUI.SetContext(Context);
            lineUI.SetValidator(ObjectService);
            dataRecord.Lines.Add(lineUI);
        }

        #region Propeties
        /// <summary>
        /// Largest refund offered on a new record: the outstanding balance worked out in
        /// OnAfterDataRecordCreated, in foreign currency for foreign purchases.
        /// </summary>
        public decimal MaxAmount {
            get { return _maxAmount; }
        }

        protected bool LocalIsFinanciallyEditable {
            get {
                // Worked out once per controller: the container's flag when present, otherwise the
                // service's answer for the current business object.
                if (!_isFinanciallyEditable.HasValue) {
                    var container = Context.GetContainerObject();
                    _isFinanciallyEditable = container.IsFinanciallyEditable.HasValue ? container.IsFinanciallyEditable : ObjectService.IsFinanciallyEditable(DataRecord.BusinessObject);
                }
                return _isFinanciallyEditable.Value;
            }
        }

        public bool TransactionsCantBeChanged {
            get {
                // False when there are no company preferences; otherwise true if the company
                // disallows changing transactions or this record is not financially editable.
                return (CompanyPreferences != null) && (!CompanyPreferences.ChangeableTransactions || !LocalIsFinanciallyEditable);
            }
        }

        public bool ShowCurrency {
            get {
                return CompanyPreferences != null && CompanyPreferences.UseMultiCurrency2;
            }
        }

        public bool GroupMoneyWithUndepositedFunds {
            get {
                return CompanyPreferences != null && CompanyPreferences.GroupUndepositedFunds;
            }
        }

        public bool IsPeriod13Allowed {
            get {
                // True only when the accounting setup has exactly 13 periods.
                return Context.AccountingProperties.NumberPeriods == 13;
            }
        }

        public UIAccount DefaultUndepositedFundsAccount {
            get {
                if (_defaultUndepositedFunds == null) {
                    // First() expects an undeposited-funds setting in the default accounts and
                    // throws if none exists.
                    var defaultUndepositedFundsAccountSetting = Context.DefaultAccounts.Where(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.UndepositedFunds).First();
                    // A missing or zero account id leaves the cache null, so the lookup runs again
                    // on every access.
                    if (defaultUndepositedFundsAccountSetting.AccountId.HasValue && defaultUndepositedFundsAccountSetting.AccountId != 0) {
                        IAccount account;
                        // The context's reference cache is tried first; the account service is
                        // queried only on a miss.
                        Context.TryGetReferenceObject(defaultUndepositedFundsAccountSetting.AccountId.Value, out account);
                        if (account == null) {
                            var service = Context.CreateService<IAccountService>();
                            account = service.GetItemById(defaultUndepositedFundsAccountSetting.AccountId.Value);
                        }
                        _defaultUndepositedFunds = new UIAccount(account);
                        SetupUIModel(_defaultUndepositedFunds);
                    }
                }
                return _defaultUndepositedFunds;
            }
        }

        public UIAccount DefaultLiabilityTrackingPayablesAccount {
            get {
                if (_defaultLiabilityTrackingPayablesAccount == null) {
                    // Same lazy lookup as the undeposited-funds account, for the liability
                    // tracking payables setting.
                    var defaultLiabilityTrackingPayablesAccountSetting = this.Context.DefaultAccounts.Where(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.LiabilityTrackingPayables).First();
                    if (defaultLiabilityTrackingPayablesAccountSetting.AccountId.HasValue && defaultLiabilityTrackingPayablesAccountSetting.AccountId != 0) {
                        IAccount account;
                        Context.TryGetReferenceObject(defaultLiabilityTrackingPayablesAccountSetting.AccountId.Value, out account);
                        if (account == null) {
                            var service = Context.CreateService<IAccountService>();
                            account = service.GetItemById(defaultLiabilityTrackingPayablesAccountSetting.AccountId.Value);
                        }
                        _defaultLiabilityTrackingPayablesAccount = new UIAccount(account);
                        SetupUIModel(_defaultLiabilityTrackingPayablesAccount);
                    }
                }
                return _defaultLiabilityTrackingPayablesAccount;
            }
        }

        /// <summary>
        /// True whenever the record has a foreign currency id.
        /// </summary>
        public bool IsForeignPurchase { get { return DataRecord.ForeignCurrencyId == null ? false : true; } }
        #endregion

        private decimal _maxAmount;
        private bool? _isFinanciallyEditable;
        private UIAccount _defaultUndepositedFunds;
        private UIAccount _defaultLiabilityTrackingPayablesAccount;
        /// <summary>
        /// Event id shown for a new or reversal record, set when that record is built.
        /// </summary>
        private string _lastEventIdRead;
        private int? _lastSavedRecordId;
        private CallingForm _isCalledFrom;

        public string EventIdRead
        {
            get
            {
                // Once a record is loaded, each read takes the id from the container again,
                // falling back to the service's next id.
                if (IsDataRecordLoaded)
                {
                    ISettleReturnsAndDebitsContainer container = Context.GetContainerObject();
                    _lastEventIdRead = container.NextEventId ?? ObjectService.GetNextEventId();
                }
                return _lastEventIdRead;
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            var container = Context.GetContainerObject();
            // Keeps the id of the saved event so GetFormReturnValue can hand it back to the
            // calling form.
            _lastSavedRecordId = container.ReceiveRefundEvent.Id;
        }

        public int? GetFormReturnValue()
        {
            // Falls back to the current record's id when nothing has been saved through this
            // controller.
            return _lastSavedRecordId ?? DataRecord.Id;
        }

        public bool IsCalledFrom(CallingForm formToCheck)
        {

            // Zero is the enum's unset default; the caller is worked out once and cached, staying
            // Unknown unless the parameters match.
            if (_isCalledFrom == 0)
            {
                _isCalledFrom = CallingForm.Unknown;

                // A bank feed statement line followed by an account in the first two parameters
                // marks a call from transaction matching.
                if (EntInfo.Parameters != null &&
                    (EntInfo.Parameters.Length >= 2 &&
                    EntInfo.Parameters[0] is UIBankFeedStatementLine &&
                    EntInfo.Parameters[1] is UIAccount))
                {
                    _isCalledFrom = CallingForm.MatchTransactions;
                }
            }

            return _isCalledFrom == formToCheck;
        }
    }
}
