/*
 * Drives the bank deposit screen. It loads, creates or reverses a cash receipt event through a
 * prepare-bank-deposit container, and chooses the deposit account. It keeps the selected account's
 * balance current and saves which summary rows were ticked so they can be restored later. The
 * nested view controller fetches the deposit summaries up to the end of the record's date,
 * filtered either by a set of payment methods or by one payment method type. Setting either filter
 * clears the other. The view is created in OnAfterInitializedController, and every ViewController
 * access depends on that having run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.ViewAdapters;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.PresentationEntities;
using VALNEVIK.Huxley.UI.Framework.Controls;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    /// <summary>
    /// Controller for cash receipt events created from the bank deposit screen; its summary grid is
    /// served by PrepareBankDepositControllerView.
    /// </summary>
    public class PrepareBankDepositController : BaseControllerEvent<IIntCashReceiptEventService, ICashReceiptEvent, UICashReceiptEventList, UICashReceiptEvent>
    {
        /// <summary>
        /// Filled lazily by DefaultUndepositedFundsAccount. It stays null while the default setting
        /// has no account or account 0, so the lookup runs again on each read.
        /// </summary>
        private UIAccount _defaultUndepositedFunds;
        private IEnumerable<UIPaymentMethodLookup> _filter;
        private UIDisplayReadOnlyPrepareBankDeposit _readOnlyPrepareBankDeposit;
        /// <summary>
        /// Makes RetreiveSelectedRowsFromCompanyPropertyService act only on its first call for this
        /// controller instance.
        /// </summary>
        private bool _retreiveSelectedRowsApplied;
        private decimal _selectedAccountBalance;
        /// <summary>
        /// Next event id reported by the container or the service, exposed through EventIdRead.
        /// </summary>
        private String _lastEventIdRead;
        private readonly List<UIJournalTransaction> _selectedPaymentLineItems = new List<UIJournalTransaction>();
        /// <summary>
        /// An empty value means no single payment method type is applied.
        /// </summary>
        private String _methodType = string.Empty;

        public PrepareBankDepositController()
        {
            // While this is false, the view's DoWork returns without a result, so the summary grid
            // gets no data.
            UndepositedFundsAccountSet = true;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base context is not a
        /// PrepareBankDepositContext.
        /// </summary>
        public new PrepareBankDepositContext Context
        {
            get { return (PrepareBankDepositContext) base.Context; }
        }

        [DefaultValue(true)]
        public bool UndepositedFundsAccountSet { get; set; }

        /// <summary>
        /// A non-null set of payment methods takes precedence over PaymentMethodType in DoWork.
        /// </summary>
        public IEnumerable<UIPaymentMethodLookup> PaymentMethodFilter
        {
            get { return _filter; }
            // Clearing the type with an empty string does not trigger a refresh in that setter, so
            // only one refresh happens here. Before the data view is loaded, the value is only
            // stored.
            set
            {
                _filter = value;
                if (ViewController.IsDataViewLoaded)
                {
                    PaymentMethodType = string.Empty;
                    ViewController.RefreshDataView();
                }
            }
        }

        public String PaymentMethodType
        {
            get { return _methodType; }
            // Only a non-empty type clears the payment method set and refreshes. An empty value is
            // stored without any other effect.
            set
            {
                _methodType = value;
                if (ViewController.IsDataViewLoaded && !string.IsNullOrEmpty(_methodType))
                {
                    _filter = null;
                    ViewController.RefreshDataView();
                }
            }
        }

        /// <summary>
        /// Date whose end of day bounds the summary query. It is updated on load, on creation and
        /// whenever the record's DateOccurred changes.
        /// </summary>
        internal DateTime DataRecordDateOccurred { get; set; }

        public decimal SelectedAccountBalance
        {
            get { return _selectedAccountBalance; }
        }

        public new PrepareBankDepositControllerView ViewController
        {
            get { return (PrepareBankDepositControllerView) base.ViewController; }
        }

        /// <summary>
        /// Offers reversal only for saved records outside reversal mode, and not when preferences
        /// allow changeable transactions and the service reports the record as financially
        /// deletable.
        /// </summary>
        public bool CanReverse
        {
            get
            {
                if (InReversalMode)
                {
                    return false;
                }

                if (DataRecord.IsNew)
                {
                    return false;
                }

                return !((CompanyPreferences.ChangeableTransactions) && ObjectService.IsFinanciallyDeletable(DataRecord.BusinessObject));
            }
        }

        public List<UIJournalTransaction> SelectedLineItems
        {
            get { return _selectedPaymentLineItems; }
        }

        /// <summary>
        /// First throws InvalidOperationException if the context holds no undeposited-funds default
        /// setting.
        /// </summary>
        public UIAccount DefaultUndepositedFundsAccount
        {
            get
            {
                if (_defaultUndepositedFunds == null)
                {
                    IUIDefaultAccount defaultAccount =
                        Context.DefaultAccounts.First(
                            accountSetting => accountSetting.SettingType == DefaultAccountSettingType.UndepositedFundsAccount);

                    IAccountService accountService = Context.CreateService<IAccountService>(false);

                    // A setting with no account id or with id 0 leaves the cached account null.
                    if (defaultAccount.AccountId != null && (int) defaultAccount.AccountId != 0)
                    {
                        IAccount account = accountService.GetItemById((int) defaultAccount.AccountId);
                        _defaultUndepositedFunds = new UIAccount(account);
                        SetupUIModel(_defaultUndepositedFunds);
                    }
                }

                return _defaultUndepositedFunds;
            }
        }

        /// <summary>
        /// Builds the read-only display only in view mode with an id and caches it. In other modes
        /// it returns whatever was cached before, which may be null.
        /// </summary>
        public UIDisplayReadOnlyPrepareBankDeposit ReadOnlyPrepareBankDeposit
        {
            get
            {
                if (EntInfo.Mode == EditMode.View && EntInfo.Id != null)
                {
                    if (_readOnlyPrepareBankDeposit == null)
                    {
                        _readOnlyPrepareBankDeposit = new UIDisplayReadOnlyPrepareBankDeposit(DataRecord.BusinessObject, Context);
                    }
                }

                return _readOnlyPrepareBankDeposit;
            }
        }

        public bool IsPeriod13Allowed
        {
            get { return Context.AccountingProperties.NumberPeriods == 13; }
        }

        public bool ChangeableTransactions
        {
            get { return CompanyPreferences != null && CompanyPreferences.ChangeableTransactions; }
        }

        /// <summary>
        /// Kept in the session store so the next new deposit starts with the same bank account.
        /// Assigning null removes the key.
        /// </summary>
        public int? LastUsedAccountId
        {
            get { return SessionStore.GetInt(StoreKeys.LastUsedBankAccountId); }
            set
            {
                if (value.HasValue)
                {
                    SessionStore.SetInt(StoreKeys.LastUsedBankAccountId, (int) value);
                }
                else
                {
                    SessionStore.ClearKey(StoreKeys.LastUsedBankAccountId);
                }
            }
        }

        /// <summary>
        /// Session value used as the default date for new deposits. Assigning null removes the key.
        /// </summary>
        public DateTime? LastUsedTransactionDate
        {
            get { return SessionStore.GetDateTime(StoreKeys.LastUsedBankTransactionDate); }
            set
            {
                if (value.HasValue)
                {
                    SessionStore.SetDateTime(StoreKeys.LastUsedBankTransactionDate, (DateTime) value);
                }
                else
                {
                    SessionStore.ClearKey(StoreKeys.LastUsedBankTransactionDate);
                }
            }
        }

        public String EventIdRead
        {
            get { return _lastEventIdRead; }
        }

        /// <summary>
        /// Clears the record's event id and asks the object service for the next one. The cast
        /// throws if ObjectService is not an ICashReceiptService.
        /// </summary>
        public void ResetEventId()
        {
            if (DataRecord != null)
            {
                DataRecord.EventId = null;
                _lastEventIdRead = ((ICashReceiptService) ObjectService).GetNextEventId();
            }
        }

        /// <summary>
        /// Empties the deposit lines before taking a fresh event id. A null record or null line
        /// list leaves the lines untouched.
        /// </summary>
        public void ResetData()
        {
            if (DataRecord != null && DataRecord.Lines != null)
            {
                DataRecord.Lines.Clear();
            }
            ResetEventId();
        }

        public event EventHandler AccountBalanceChanged;

        /// <summary>
        /// Detaches all balance subscribers before base cleanup so handlers are not kept alive
        /// through this controller.
        /// </summary>
        protected override void Cleanup()
        {
            AccountBalanceChanged = null;
            base.Cleanup();
        }

        /// <summary>
        /// Reads the current balance for the record's account, or uses 0 when no account is set.
        /// AccountBalanceChanged is raised in both cases.
        /// </summary>
        public void RefreshAccountBalance()
        {
            var accountId = DataRecord.BusinessObject.AccountId;
            if (accountId != null)
            {
                IAccountBalanceService contactBalanceService = Context.CreateService<IAccountBalanceService>(false);
                // Throws if the balance service returns no item or the balance has no value.
                _selectedAccountBalance = contactBalanceService.GetItemByAccountId((int) accountId).CurrentBalance.Value;
            }
            else
            {
                _selectedAccountBalance = 0;
            }
            // Copying the handler to a local means a subscriber removed between the check and the
            // call cannot cause a null invocation.
            var changed = AccountBalanceChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Must run before any ViewController access, because ViewController casts this field's
        /// value.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            _presentationController = new PrepareBankDepositControllerView(this);
        }

        /// <summary>
        /// Re-ticks summary rows whose business event id was stored earlier and adds their linked
        /// cash receipt lines to the record. It expects the data view to be loaded already.
        /// </summary>
        public void RetreiveSelectedRowsFromCompanyPropertyService()
        {
            if (_retreiveSelectedRowsApplied) return;

            _retreiveSelectedRowsApplied = true;

            var ids = GetPreviouslySelectedEventIds();

            if (!ids.Any()) return;

            var selectedRows = ViewController.DataView.Cast<UIPrepareBankDepositSummary>()
                .Where(a => ids.Contains(a.BusinessObject.BusinessEventId));

            foreach (UIPrepareBankDepositSummary r in selectedRows)
            {
                // Rows without a linked receipt line cannot be deposited, so they are left
                // unticked.
                if (r.LinkedCashReceiptLine == null) continue;
                r.DepositCheckState = true;
                DataRecord.Lines.Add(r.LinkedCashReceiptLine);
            }
        }

        private HashSet<int> GetPreviouslySelectedEventIds()
        {
            var container = (IPrepareBankDepositContainer)Context.GetContainerObject();
            // Without a container there is nothing to restore, so an empty set is returned.
            if (container == null) return new HashSet<int>();
            return container.StoredSelectedItemIds.ToSet();
        }

        /// <summary>
        /// Stores the union of the current lines' original event ids and idsToAdd, with nulls and
        /// zeros dropped, duplicates removed and the result sorted ascending. For example, lines
        /// with ids 5, 3 and 0 plus idsToAdd {3, null, 9} give [5,3] and [3,9], which are saved as
        /// [3,5,9].
        /// </summary>
        public void StoreSelectedRowsToCompanyPropertyService(int?[] idsToAdd = null)
        {
            // The cast throws if any line is not a UICashReceiptEventBankDepositLine.
            var select1 = DataRecord.Lines.Cast<UICashReceiptEventBankDepositLine>().Select(a => a.OriginalEventId.GetValueOrDefault()).Where(a => a != 0).ToList();
            var select2 = (idsToAdd ?? Enumerable.Empty<int?>()).Select(a => a.GetValueOrDefault()).Where(a => a != 0).ToList();

            var appendedList = select1.Union(select2).OrderBy(a => a).ToList();

            Context.SaveSelectedItemIds(appendedList);
        }

        /// <summary>
        /// Subscribed in OnAfterDataRecordCreated. An account change refreshes the balance, and a
        /// date change moves the summary query's cut-off.
        /// </summary>
        private void OnDataRecordPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Account")
            {
                RefreshAccountBalance();
            }
            if (e.PropertyName == "DateOccurred")
            {
                DataRecordDateOccurred = DataRecord.DateOccurred;
            }
        }

        /// <summary>
        /// In reversal mode it loads the reversal container and records its next event id.
        /// Otherwise it loads the normal container. A missing container yields null.
        /// </summary>
        public override ICashReceiptEvent GetDataObject()
        {
            int id = Convert.ToInt32(EntInfo.Id);
            IPrepareBankDepositContainer container;
            if (InReversalMode)
            {
                container = Context.GetReversalContainerObject(id);

                if (container != null)
                {
                    _lastEventIdRead = container.CashReceiptNextEventId;
                }
            }
            else
            {
                container = Context.GetContainerObject(id);
            }
            return container?.CashReceipt;
        }

        /// <summary>
        /// Returns null when no new container is available. Otherwise it remembers the container's
        /// next event id.
        /// </summary>
        public override ICashReceiptEvent GetNewItem()
        {
            var container = Context.GetNewContainerObject();
            if (container == null) return null;
            _lastEventIdRead = container.CashReceiptNextEventId;
            return container.CashReceipt;
        }

        protected override void OnAfterDataRecordLoaded(UICashReceiptEvent dataRecord)
        {
            // Set before base processing so anything the base triggers already sees the loaded
            // date.
            DataRecordDateOccurred = dataRecord.DateOccurred;
            base.OnAfterDataRecordLoaded(dataRecord);
        }

        /// <summary>
        /// Picks the starting account in this order: the last used active checking account, then
        /// the first active checking account, then the first active credit account. The date comes
        /// from the session or from the current client time.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICashReceiptEvent dataRecord)
        {
            UIAccount account = null;

            using (AccountLookupController accountController = this.ConstructController<AccountLookupController>())
            {
                if (accountController != null)
                {
                    if (LastUsedAccountId != null)
                    {
                        account = GetDefaultAccount(LastUsedAccountId);
                    }

                    account =
                        account ??
                        (accountController.GetDefaultAccount(
                            acc => !acc.IsInactiveAccount && acc.IsCheckingAccount) ??
                         accountController.GetDefaultAccount(acc => !acc.IsInactiveAccount && acc.IsCredit));
                }
            }

            dataRecord.CreatedByScreen = UIViewType.BankDeposit;
            dataRecord.Account = account;
            // Subscribed before RefreshAccountBalance and the date assignment below. The
            // DateOccurred change therefore reaches the handler, and the next line then sets the
            // same value explicitly.
            dataRecord.PropertyChanged += OnDataRecordPropertyChanged;
            
            RefreshAccountBalance();
            
            dataRecord.EventId = null;
            dataRecord.Memo = Languages.BankDepositAdjustments_Memo;
            dataRecord.DateOccurred = LastUsedTransactionDate == null ? DateUtility.NowForClient() : LastUsedTransactionDate.Value;
            DataRecordDateOccurred = dataRecord.DateOccurred;
        }

        /// <summary>
        /// Negates the original amount, for example 250 becomes -250. It writes a reversal memo
        /// with the original id and short date, then rebuilds the display grid. The earlier grid's
        /// business events are copied by position into the new lines.
        /// </summary>
        protected override void OnAfterLoadReversal(UICashReceiptEvent orginal)
        {
            DataRecord.ReceivedAmount = orginal.ReceivedAmount * (-1);

            DataRecord.EventId = null;
            DataRecord.Memo = String.Format(Languages.Transaction_ReversalMemoText, orginal.EventId,
                LocalisationUtils.GetFormattedDateShort(orginal.DateOccurred, Context.Culture));

            UIDisplayReadOnlyPrepareBankDeposit tmpDisplayGrid = _readOnlyPrepareBankDeposit;

            _readOnlyPrepareBankDeposit = new UIDisplayReadOnlyPrepareBankDeposit(DataRecord.BusinessObject, Context);

            int count = 0;
            foreach (UIDisplayReadOnlyPrepareBankDeposit.UIDisplayReadOnlyPrepareBankDepositLine line in _readOnlyPrepareBankDeposit.SelectedLineItems)
            {
                // Relies on the earlier grid existing and holding at least as many lines, in the
                // same order, as the new one.
                line.InjectNewBusinessEvent(tmpDisplayGrid.SelectedLineItems[count].BusinessEvent);
                ++count;
            }
            DataRecord.CreatedByScreen = UIViewType.BankDeposit;
        }

        /// <summary>
        /// The summary view is refreshed after base success handling so the grid reflects the
        /// processed container.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            ViewController.RefreshDataView();
        }

        /// <summary>
        /// Fills the container's cash receipt only when the container is a prepare-bank-deposit
        /// container, has no receipt yet, and the record can be saved. It then appends the record's
        /// local validation results.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            
            var containerToProcess = container as IPrepareBankDepositContainer;

            if (containerToProcess == null)
            {
                return;
            }

            if (containerToProcess.CashReceipt != null)
            {
                return;
            }

            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            containerToProcess.CashReceipt = DataRecord.BusinessObject;

            results.AddRange(DataRecord.ValidationResultsLocal());
        }

        /// <summary>
        /// A null id matches any active checking account. A given id matches only that account, and
        /// only if it is an active checking account; otherwise null is returned.
        /// </summary>
        public UIAccount GetDefaultAccount(int? accountId)
        {
            UIAccount account = null;
            using (AccountLookupController accountLookupController = this.ConstructController<AccountLookupController>())
            {
                if (accountLookupController != null)
                {
                    account =
                        accountLookupController.GetDefaultAccount(
                            acc => acc.SubType == SubAccountType.Checking && !acc.IsInactiveAccount && (acc.Id == accountId || accountId == null));
                }
            }
            return account;
        }

        public UIPaymentMethodList GetEmptyPaymentMethodFilter()
        {
            return new UIPaymentMethodList();
        }

        /// <summary>
        /// Deletes the item with the given id through the object service.
        /// </summary>
        public void DeleteDepositedTransaction(int id)
        {
            this.ObjectService.DeleteItem(id);
        }
    }

    /// <summary>
    /// Presentation controller for the undeposited-payment summaries. The five event types are
    /// passed to its base together with the parent's context.
    /// </summary>
    public class PrepareBankDepositControllerView : SimplePresentationController<VALNEVIK.Huxley.Presentation.API.IPresentationService, UIPrepareBankDepositSummary, VALNEVIK.Huxley.Presentation.API.PresentationEntities.IPrepareBankDepositSummary>
    {
        private readonly PrepareBankDepositController _parentController;

        internal PrepareBankDepositControllerView(PrepareBankDepositController parent)
            : base(parent.Context
                , typeof(ICashPaymentEvent)
                , typeof(IGeneralAccountingEvent)
                , typeof(ICashReceiptEvent)
                , typeof(ISaleEvent)
                , typeof(IPurchaseEvent)
            )
        {
            _parentController = parent;
        }

        public void SetFilter()
        {
        }

        /// <summary>
        /// Chooses the summary query. A non-null payment method set is queried by description. The
        /// type "Select" is queried with an empty type, any other non-empty type is passed as is,
        /// and an empty type uses the overload without a type.
        /// </summary>
        protected override void DoWork(DoWorkEventArgs e)
        {
            if (!_parentController.UndepositedFundsAccountSet)
            {
                return;
            }

            // The whole day is included. A record dated mid-morning still picks up payments dated
            // later that same day.
            DateTime endOfDay = DateUtility.GetEndOfDay(_parentController.DataRecordDateOccurred);

            if (_parentController.PaymentMethodFilter == null)
            {
                if (_parentController.PaymentMethodType == "Select")
                {
                    e.Result = ObjectService.GetPrepareBankDepositSummary(endOfDay, string.Empty).Select(results => results);
                }
                else if (!string.IsNullOrEmpty(_parentController.PaymentMethodType))
                {
                    e.Result = ObjectService.GetPrepareBankDepositSummary(endOfDay, _parentController.PaymentMethodType).Select(results => results);
                }
                else
                {
                    e.Result = ObjectService.GetPrepareBankDepositSummary(endOfDay);
                }
            }
            else
            {
                var paymentMethods = _parentController.PaymentMethodFilter.Select(p => p.Description).ToArray();
                e.Result = ObjectService.GetPrepareBankDepositSummary(endOfDay, paymentMethods);
            }
        }
    }
}
