/*
 * Builds a cash payment event out of selected outstanding payments (supplier bills, employee
 * payments, superannuation liabilities and cash payments), paid from a chosen account, and then
 * either writes a bank file or sends the payment to an online payment service. Records come from
 * containers supplied by the context: GetNewItem or GetDataObject loads one and caches the next
 * event id, and OnAfterDataRecordCreated picks the pay-from account and fills in the default text
 * and date. Summary rows in the view are kept in step with DataRecord.Lines, and the ids of the
 * selected rows are copied to the container and to a company property so a selection can be
 * restored. Before processing, SetContainerWithObjectsToProcess copies the record into the
 * container. After processing succeeds, the returned bank file bytes are written to BankFilePath
 * and the account is remembered. The session store keeps the chosen payment type and the last used
 * account between screens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Accounting;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.PresentationController;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using UIAccount = VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIAccount;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.Utilities;
using System.Net;
using System.Configuration;
using System.Text;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    /// <summary>
    /// The DataRecord is a UICashPaymentEvent that wraps an ICashPaymentEvent business object;
    /// every line in DataRecord.Lines is handled as a UICashPaymentEventElectronicPaymentLine.
    /// </summary>
    public class PrepareElectronicPaymentsController : BaseControllerEvent<IIntCashPaymentEventService, ICashPaymentEvent, UICashPaymentEventList, UICashPaymentEvent>
    {
        #region Instance Members

        /// <summary>
        /// Backing field for PaymentTypeSelected; its setter refreshes the view and writes the
        /// value to the session store only when it changes.
        /// </summary>
        private SelectedPaymentType _paymentTypeSelected;
        /// <summary>
        /// Filled on first read of Container and reused after that; it stays null and is requested
        /// again if the context returns none.
        /// </summary>
        private IPrepareElectronicPaymentsContainer _container;
        /// <summary>
        /// Set by RefreshAccountBalance: the lookup's current balance, or 0 when the record has no
        /// account.
        /// </summary>
        private decimal _selectedAccountBalance;

        /// <summary>
        ///   Cache to variable to store read EventId for future use, otherwise EventId will be incremented by the presentation layer
        /// </summary>
        private string _lastEventIdRead;

        #endregion

        /// <summary>
        /// Hides the base Context with a typed view of the same object; the cast throws
        /// InvalidCastException if the base context is not an IPrepareElectronicPaymentsContext.
        /// </summary>
        public new IPrepareElectronicPaymentsContext Context
        {
            get
            {
                return (IPrepareElectronicPaymentsContext)base.Context;
            }
        }

        #region Instantiation

        /// <summary>
        /// The view controller must exist before PaymentTypeSelected is assigned, because the
        /// setter calls ViewController.RefreshDataView. The stored type falls back to 0 when the
        /// key is missing. Because the field also starts at 0, a stored 0 does not trigger a
        /// refresh or a write.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            _presentationController = new PrepareElectronicPaymentsControllerView(this);
            PaymentTypeSelected = (SelectedPaymentType)(this.SessionStore.GetInt(StoreKeys.SelectedPrepareElecPaymentsType) ?? 0);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Returns null if the presentation controller is not a
        /// PrepareElectronicPaymentsControllerView.
        /// </summary>
        public PrepareElectronicPaymentsControllerView ViewController
        {
            get { return _presentationController as PrepareElectronicPaymentsControllerView; }
        }

        /// <summary>
        /// Created on first use from the shared IdamClient instance and this context, then cached
        /// in _idamAuthenticator.
        /// </summary>
        private IIdamAuthenticator IdamAuthenticator => _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, Context));

        /// <summary>
        /// Builds a new payment line for one summary row. The row's ElectronicPaymentType decides
        /// which kind of line the service creates and which property links it back to the source
        /// event, for example a SupplierPayment row sets PayBillEventId to the row's
        /// BusinessEventId. A type not listed here throws.
        /// </summary>
        public UICashPaymentEventElectronicPaymentLine GetNewElectronicPaymentLine(UIPrepareElectronicPaymentSummary displayLine)
        {
            UICashPaymentEventElectronicPaymentLine line;

            switch (displayLine.BusinessObject.ElectronicPaymentType)
            {
                case ElectronicPaymentTypes.SupplierPayment:
                    line = new UICashPaymentEventElectronicPaymentLine(this.ObjectService.GetNewElectronicPaymentFromPayBillLine());
                    ((ICashPaymentEventElectronicPaymentFromPayBillLine)line.BusinessObject).PayBillEventId = displayLine.BusinessObject.BusinessEventId;
                    break;
                case ElectronicPaymentTypes.EmployeePayment:
                    line = new UICashPaymentEventElectronicPaymentLine(this.ObjectService.GetNewElectronicPaymentFromEmployeePaymentLine());
                    ((ICashPaymentEventElectronicPaymentFromEmployeePaymentLine)line.BusinessObject).EmployeePaymentEventId = displayLine.BusinessObject.BusinessEventId;
                    break;
                case ElectronicPaymentTypes.PaySuperannuation:
                    line = new UICashPaymentEventElectronicPaymentLine(this.ObjectService.GetNewElectronicPaymentFromPayLiabilityLine());
                    ((ICashPaymentEventElectronicPaymentFromPayLiabilityLine)line.BusinessObject).PayLiabilityEventId = displayLine.BusinessObject.BusinessEventId;
                    break;
                case ElectronicPaymentTypes.CashPayment:
                    line = new UICashPaymentEventElectronicPaymentLine(this.ObjectService.GetNewElectronicPaymentFromCashPaymentLine());
                    ((ICashPaymentEventElectronicPaymentFromCashPaymentLine)line.BusinessObject).CashPaymentEventId = displayLine.BusinessObject.BusinessEventId;
                    break;
                default:
                    throw new Exception("Unknown ElectronicPaymentType.");

            }

            // SetupUIModel runs before the fields are copied. The suppression flag stops the
            // account and amount copy from raising UI property-change notifications, and it is
            // restored to its earlier value rather than set to false, so a caller that had already
            // suppressed notifications keeps them suppressed.
            this.SetupUIModel(line);
            {
                var prevSUPC = line.SuppressUIPropertyChanged;
                line.SuppressUIPropertyChanged = true;
                line.BusinessObject.AccountId = displayLine.BusinessObject.AccountID;
                line.BusinessObject.Amount.Value = displayLine.BusinessObject.Amount;
                line.SuppressUIPropertyChanged = prevSUPC;
            }
            return line;
        }

        public Boolean ChangeableTransactions 
        {
            // False when no company preferences are loaded.
            get { return this.CompanyPreferences != null && this.CompanyPreferences.ChangeableTransactions; }
        }

        public Boolean CanReverse
        {
            // Reversal is offered only when a saved record is being viewed, the screen is not
            // already reversing, and the company does not allow transactions to be changed.
            get { return this.EntInfo.Mode == EditMode.ViewOnly && !this.InReversalMode && !this.CompanyPreferences.ChangeableTransactions; }
        }

        public SelectedPaymentType PaymentTypeSelected
        {
            get { return _paymentTypeSelected; }

            // Assigning the current value does nothing. A new value refreshes the data view first
            // and then stores the value as an int under the key that OnAfterInitializedController
            // reads back.
            set
            {
                if (_paymentTypeSelected != value)
                {
                    _paymentTypeSelected = value;
                    this.ViewController.RefreshDataView();
                    this.SessionStore.SetInt(StoreKeys.SelectedPrepareElecPaymentsType, (Int32)_paymentTypeSelected);
                }
            }
        }

        public DateTime StartOfFinancialYear
        {
            get { return this.Context.AccountingProperties.StartOfFinancialYear; }
        }

        /// <summary>
        /// BasicAccounts always gets SupplierPayment. Otherwise the first navigation parameter is
        /// used when it is a SelectedPaymentType. For example, parameters [SupplierPayment,
        /// someDate] give SupplierPayment, while null parameters, an empty list or a first item of
        /// another type give ManualBill.
        /// </summary>
        public SelectedPaymentType InitialSelectedPaymentType
        {
            get
            {
                if (this.ProductCode== ProductCode.BasicAccounts)
                {
                    return SelectedPaymentType.SupplierPayment;
                }

                //Get Selected Payment Type from the first parameter
                SelectedPaymentType selectedPaymentType = SelectedPaymentType.ManualBill;
                if (this.EntInfo.Parameters != null)
                {
                    if (this.EntInfo.Parameters.Count() > 0)
                    {
                        if (this.EntInfo.Parameters[0] is SelectedPaymentType)
                        {
                            selectedPaymentType = (SelectedPaymentType)this.EntInfo.Parameters[0];
                        }
                    }
                }

                return selectedPaymentType;
            }
        }

        /// <summary>
        /// Uses the second navigation parameter when there is one and it is a DateTime. With one
        /// parameter or none, or a non-date second item, the client's current date and time is
        /// returned.
        /// </summary>
        public DateTime InitialSelectedDate
        {
            get
            {
                //Initially the default date will be today
                DateTime selectedDate = DateUtility.NowForClient();

                //Get Selected Date from the second parameter
                if (this.EntInfo.Parameters != null)
                {
                    if (this.EntInfo.Parameters.Count() > 1)
                    {
                        if (this.EntInfo.Parameters[1] is DateTime)
                        {
                            selectedDate = (DateTime)this.EntInfo.Parameters[1];
                        }
                    }
                }

                return selectedDate;
            }
        }

        public DateTime BankProcessingDate
        {
            get; set;
        }

        /// <summary>
        /// Each access asks the context to create a service; nothing is cached here.
        /// </summary>
        private IPaymentsService PaymentsService
        {
            get { return this.Context.CreateService<IPaymentsService>(); }
        }

        private ICompanyPropertyService CompanyPropertyService
        {
            get { return this.Context.CreateService<ICompanyPropertyService>(); }
        }

        /// <summary>
        /// Target of WriteToBankFile, where null means nothing is written. Whether it is empty also
        /// decides SaveBankFile on the container, and its extension is passed on as FileExtension.
        /// </summary>
        public String BankFilePath
        {
            get;set;
        }

        /// <summary>
        /// Uses the parameterless GetContainerObject, which is separate from the id-based overload
        /// used by GetDataObject.
        /// </summary>
        public IPrepareElectronicPaymentsContainer Container
        {
            get
            {
                if (this._container == null)
                {
                    this._container = this.Context.GetContainerObject();
                }
                
                return _container;
            }
        }

        /// <summary>
        /// Restores an earlier selection. DataRecord.Lines is cleared, the summary rows whose
        /// BusinessEventId is among the container's saved ids are collected, and the context is
        /// asked for new lines keyed by event id in one call. Each matching row is then ticked,
        /// linked to its line and added to DataRecord.Lines. When there is no container or no saved
        /// ids, nothing changes, including the existing lines.
        /// </summary>
        public void RetreiveSelectedRowsFromCompanyPropertyService()
        {
            if ((this.Container != null) && (this.Container.PreviouslySelectedIds != null) && (this.Container.PreviouslySelectedIds.Any()))
            {
                var ds = this.ViewController.DataView.Cast<UIPrepareElectronicPaymentSummary>().ToList();

                this.DataRecord.Lines.Clear();

                // Each tuple holds the payment type, event id, account id and amount, the same
                // four values GetNewElectronicPaymentLine copies one by one.
                var list = (from line in ds.Where(a => this.Container.PreviouslySelectedIds.Contains(a.BusinessObject.BusinessEventId))
                            select new Tuple<ElectronicPaymentTypes, Int32, Int32, decimal>
                            (
                                line.BusinessObject.ElectronicPaymentType,
                                line.BusinessObject.BusinessEventId,
                                line.BusinessObject.AccountID,
                                line.BusinessObject.Amount
                            )).ToList();
                
                IDictionary<Int32, ICashPaymentEventElectronicPaymentLine> linesForSelectedIds = GetNewLinesForSelectedIds(list);

                foreach (var item in ds.Where(a => Container.PreviouslySelectedIds.Contains(a.BusinessObject.BusinessEventId)).ToList())
                {
                    item.RemittanceCheckState = true;
                    // The indexer throws KeyNotFoundException if the context returned no line for
                    // a selected event id, so every id passed in must come back as a key.
                    var line = new UICashPaymentEventElectronicPaymentLine(linesForSelectedIds[item.BusinessObject.BusinessEventId]);
                    item.LinkedLine = line;
                    this.DataRecord.Lines.Add(line);
                }
            }
        }

        /// <summary>
        /// Passes the tuples straight to the context, which builds the lines in one call.
        /// </summary>
        public IDictionary<Int32, ICashPaymentEventElectronicPaymentLine> GetNewLinesForSelectedIds(List<Tuple<ElectronicPaymentTypes, Int32, Int32, decimal>> list)
        {
            return Context.GetNewLinesBySelectedIds(list);
        }

        /// <summary>
        /// Replaces the container's saved ids with the LinkedEventId of every current line. An
        /// empty record gives an empty list, so a later
        /// RetreiveSelectedRowsFromCompanyPropertyService then leaves the lines alone.
        /// </summary>
        public void UpdateSelectedRowsMemoryCache()
        {
            //Always update the container
            var ListIds = DataRecord.Lines.Cast<UICashPaymentEventElectronicPaymentLine>().Select(line => line.LinkedEventId).ToList();

            if (this.Container != null)
            {
                this.Container.PreviouslySelectedIds = ListIds;
            }
        }

        /// <summary>
        /// Returns true without storing anything when there is no record. Otherwise the linked
        /// event ids are joined with commas, for example 12 and 40 become "12,40". If the length
        /// check fails, an error naming how many rows to untick is shown, false is returned and
        /// nothing is stored.
        /// </summary>
        public Boolean StoreSelectedRowsToCompanyPropertyService()
        {
            if (this.DataRecord == null)
            {
                return true;
            }

            var listIds = new List<String>();

            foreach (UICashPaymentEventElectronicPaymentLine line in this.DataRecord.Lines)
            {
                listIds.Add(line.LinkedEventId.ToString());
            }

            int numbersToUntick;
            if (!validateIfLengthIsValid(listIds, out numbersToUntick))
            {
                new MessageBoxAlert().ShowErrorMessage(string.Format("Too many payments have been selected.\r\nPlease deselect at least {0} payments, and try again.", numbersToUntick));
                return false;
            }
            this.Context.StoreSelectedRowsToCompanyProperty(string.Join(",", listIds.ToArray()));

            return true;
        }

        /// <summary>
        /// Delegates to SelectedRowsUtility with a limit of 255; when the list does not fit,
        /// numbersToUntick reports how many ids must be removed.
        /// </summary>
        private bool validateIfLengthIsValid(List<String> listIds, out int numbersToUntick)
        {
            return VALNEVIK.Huxley.Utilities.SelectedRowsUtility.CheckIfLengthIsValid(255, listIds, out numbersToUntick);
        }

        /// <summary>
        /// Raised by RefreshAccountBalance after every recalculation, whether or not the balance
        /// changed.
        /// </summary>
        public event EventHandler AccountBalanceChanged;

        protected override void Cleanup()
        {
            // Dropping all subscribers before the base cleanup stops the event from holding on to
            // listeners after the screen closes.
            AccountBalanceChanged = null;
            base.Cleanup();
        }

        /// <summary>
        /// Reloads the Account model from the business object's AccountId; with no id, the current
        /// Account is left as it is.
        /// </summary>
        public void RefreshAccountDetail()
        {
            Int32? accountId = this.DataRecord.BusinessObject.AccountId;
            if (accountId.HasValue)
            {
                this.DataRecord.Account = this.GetAccountByID(accountId.Value);
            }
        }

        /// <summary>
        /// Tries the context's lookup cache first and queries the presentation lookup service only
        /// on a miss. With no account id, the balance becomes 0. Subscribers are notified either
        /// way.
        /// </summary>
        public void RefreshAccountBalance()
        {
            Int32? accountId = this.DataRecord.BusinessObject.AccountId;
            if (accountId.HasValue)
            {
                IAccountLookup account;
                if (!this.Context.TryGetLookupObject<IAccountLookup>(accountId.Value, out account))
                {
                    account = this.Context.CreateService<IPresentationLookupService>().GetAccountLookupById(accountId.Value);
                }

                _selectedAccountBalance = account.CurrentBalance;
            }
            else
            {
                _selectedAccountBalance = 0;
            }
            
            if (AccountBalanceChanged != null)
            {
                AccountBalanceChanged(this, EventArgs.Empty);
            }
        }

        public decimal SelectedAccountBalance
        {
            get { return _selectedAccountBalance; }
        }

        /// <summary>
        /// Returns false for a null account. In the AustralianNew region, a pay-from account must
        /// also have CreateBankFile set. For example, a pay-from account with CreateBankFile false
        /// fails there but passes in any other region or when isPayFromAccount is false.
        /// </summary>
        public bool CheckCanCreateBankFileCondition1(UIAccount a, bool isPayFromAccount)
        {
            if (a == null)
            {
                return false;
            }

            if (this.ComplianceRegion == ComplianceRegion.AustralianNew)
            {
                if (isPayFromAccount == true)
                {
                    if (a.BankingDetails.CreateBankFile == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false for a null account, or when any of six banking fields is empty: bank code,
        /// trading name, bank account name, account number, bank number or direct entry user id.
        /// All three region branches check the same six fields.
        /// </summary>
        public bool CheckCanCreateBankFileCondition2(UIAccount a, bool isPayFromAccount)
        {
            if (a == null)
            {
                return false;
            }

            var bankingDetails = a.BankingDetails;

            switch (this.ComplianceRegion)
            {
                case ComplianceRegion.AustralianNew:
                    if ((String.IsNullOrEmpty(bankingDetails.BankCode) || String.IsNullOrEmpty(bankingDetails.CompanyTradingName) || String.IsNullOrEmpty(bankingDetails.Bank.AccountName) || String.IsNullOrEmpty(bankingDetails.Bank.AccountNumber) || String.IsNullOrEmpty(bankingDetails.Bank.BankNumber) || String.IsNullOrEmpty(bankingDetails.DirectEntryUserId))
                    )
                    {
                        return false;
                    }
                    break;
                case ComplianceRegion.NewZealand:
                    if ((String.IsNullOrEmpty(bankingDetails.BankCode) || String.IsNullOrEmpty(bankingDetails.CompanyTradingName) || String.IsNullOrEmpty(bankingDetails.Bank.AccountName) || String.IsNullOrEmpty(bankingDetails.Bank.AccountNumber) || String.IsNullOrEmpty(bankingDetails.Bank.BankNumber) || String.IsNullOrEmpty(bankingDetails.DirectEntryUserId))
                    )
                    {
                        return false;
                    }
                    break;

                default:
                    if ((String.IsNullOrEmpty(bankingDetails.BankCode) || String.IsNullOrEmpty(bankingDetails.CompanyTradingName) || String.IsNullOrEmpty(bankingDetails.Bank.AccountName) || String.IsNullOrEmpty(bankingDetails.Bank.AccountNumber) || String.IsNullOrEmpty(bankingDetails.Bank.BankNumber) || String.IsNullOrEmpty(bankingDetails.DirectEntryUserId))
                    )
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Backed by the session store. Assigning null removes the key rather than storing a value.
        /// It is written after a successful process and read when a new record picks its account.
        /// </summary>
        public Int32? LastUsedAccountId
        {
            get
            {
                return this.SessionStore.GetInt(StoreKeys.PrepareElectronicPaymentAccountId);
            }

            set
            {
                if (value.HasValue)
                {
                    this.SessionStore.SetInt(StoreKeys.PrepareElectronicPaymentAccountId, value.Value);
                }
                else
                {
                    this.SessionStore.ClearKey(StoreKeys.PrepareElectronicPaymentAccountId);
                }
            }
        }

        /// <summary>
        /// Only a change to Account triggers a balance refresh; other property changes are ignored.
        /// </summary>
        private void DataRecordPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Account")
            {
                this.RefreshAccountBalance();
            }
        }

        /// <summary>
        /// Chooses the pay-from account for a new record. The last used account is tried first,
        /// unless it is the electronic-payments default account. Otherwise the first active
        /// checking account that is not that default is used, then the first active credit account
        /// that is not that default. If the lookup controller cannot be built, the account stays
        /// null.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICashPaymentEvent dataRecord)
        {
            UIAccount account = null;
            using (AccountLookupController accountLookupController = this.ConstructController<AccountLookupController>())
            {
                if (accountLookupController != null)
                {
                    // If no electronic-payments default account is configured, this is null, and
                    // no account is excluded by it.
                    var electronicAccountId = GetElectronicDefaultAccount();
                    var electronicAccountSettingId = electronicAccountId?.AccountId;

                    // For example, with last used 7 and electronic default 7 this is skipped; with
                    // last used 7 and default 3, account 7 is loaded. If that load yields null,
                    // the defaults below are tried.
                    if (LastUsedAccountId != null && LastUsedAccountId != electronicAccountSettingId)
                    {
                        account = this.GetAccountByID(LastUsedAccountId.Value);
                    }

                    if (account == null)
                    {
                        account = accountLookupController.GetDefaultAccount(accountLookup => accountLookup.IsInactiveAccount == false && accountLookup.IsCheckingAccount == true && accountLookup.Id != electronicAccountSettingId)
                            ?? accountLookupController.GetDefaultAccount(accountLookup => accountLookup.IsInactiveAccount == false && accountLookup.IsCredit == true && accountLookup.Id != electronicAccountSettingId);

                    }   
                }
            }

            dataRecord.CreatedByScreen = UIViewType.TabPrepareElectronicPayments;
            // Account is assigned before the handler is attached, so this assignment does not
            // refresh the balance; the explicit RefreshAccountBalance call computes the first
            // balance once.
            dataRecord.Account = account;
            dataRecord.PropertyChanged += this.DataRecordPropertyChanged;
            this.RefreshAccountBalance();
            dataRecord.EventId = null;

            // When the business object has no event id, the next id cached by GetNewItem or
            // GetDataObject is used, so the statement text becomes the localised prefix, a space
            // and that id. An existing id is upper-cased.
            dataRecord.StatementText = VALNEVIK.Huxley.UI.Resources.Languages.PrepareElectronicPayments_BankStatementText + " " + (dataRecord.BusinessObject.EventId == null ? _lastEventIdRead : dataRecord.BusinessObject.EventId.ToUpper());
            dataRecord.Memo = VALNEVIK.Huxley.UI.Resources.Languages.PrepareElectronicPayments_MemoDefault;
            dataRecord.DateOccurred = DateUtility.TodayForClient();
        }
        
        /// <summary>
        /// In reversal mode, the reversal container for this record's id is loaded and its next
        /// event id is cached for the reversal's statement text. Otherwise, the stored container
        /// for the id is loaded.
        /// </summary>
        public override ICashPaymentEvent GetDataObject()
        {
            IPrepareElectronicPaymentsContainer container;

            if ((this.InReversalMode == true))
            {
                container = this.Context.GetReversalContainerObject(Convert.ToInt32(this.EntInfo.Id));
                if (container != null) { _lastEventIdRead = container.CashPaymentNextEventId; }
                return container.CashPayment;
            }
            else
            {
                container = this.Context.GetContainerObject(Convert.ToInt32(this.EntInfo.Id));
                return container.CashPayment;
            }
        }

        /// <summary>
        /// Caches the container's next event id so the statement text and EventIdRead reuse it
        /// instead of asking the service again.
        /// </summary>
        public override ICashPaymentEvent GetNewItem()
        {
            IPrepareElectronicPaymentsContainer container = this.Context.GetNewContainerObject();
            if (container != null) { _lastEventIdRead = container.CashPaymentNextEventId; }
            return container.CashPayment;
        }

        /// <summary>
        /// Lists only the events paid from the electronic-payments default account, oldest
        /// DateOccurred first, and returns null when no such default is configured.
        /// </summary>
        protected override IEnumerable<ICashPaymentEvent> GetDataObjectList()
        {
            var setting = GetElectronicDefaultAccount();

            if (setting != null)
            {
                return ObjectService.GetAllItems().Where(item => item.AccountId == setting.AccountId).OrderBy(order => order.DateOccurred);    
            }
            
            return null;
        }

        /// <summary>
        /// Returns the first ElectronicPayments default-account setting, or null when none exists.
        /// </summary>
        private IUIDefaultAccount GetElectronicDefaultAccount()
        {
            return this.Context.DefaultAccounts.FirstOrDefault(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.ElectronicPayments);
        }

        /// <summary>
        /// Negates the original paid amount, clears the event id and builds the memo from the
        /// reversal template using the original id and its short date. Each original line is then
        /// matched back to its summary row through the source event id for that kind of line.
        /// </summary>
        protected override void OnAfterLoadReversal(UICashPaymentEvent orginal)
        {
            this.DataRecord.PaidAmount = orginal.PaidAmount * -1;

            this.DataRecord.EventId = null;
            this.DataRecord.Memo = String.Format(Resources.Languages.Transaction_ReversalMemoText, orginal.EventId, LocalisationUtils.GetFormattedDateShort(orginal.DateOccurred, this.Context.Culture));

            IEnumerable<UIPrepareElectronicPaymentSummary> lines = this.ViewController.DataView.Cast<UIPrepareElectronicPaymentSummary>();
            foreach (ICashPaymentEventElectronicPaymentLine line in this.DataRecord.BusinessObject.Lines)
            {
                Int32? lineId = null;
                // A line of none of the four kinds keeps a null id, and a null id matches no row's
                // BusinessEventId.
                if (line is ICashPaymentEventElectronicPaymentFromCashPaymentLine)
                {
                    lineId = (line as ICashPaymentEventElectronicPaymentFromCashPaymentLine).CashPaymentEventId;
                }
                else if (line is ICashPaymentEventElectronicPaymentFromPayBillLine)
                {
                    lineId = (line as ICashPaymentEventElectronicPaymentFromPayBillLine).PayBillEventId;
                }
                else if (line is ICashPaymentEventElectronicPaymentFromEmployeePaymentLine)
                {
                    lineId = (line as ICashPaymentEventElectronicPaymentFromEmployeePaymentLine).EmployeePaymentEventId;
                }
                else if (line is ICashPaymentEventElectronicPaymentFromPayLiabilityLine)
                {
                    lineId = (line as ICashPaymentEventElectronicPaymentFromPayLiabilityLine).PayLiabilityEventId;
                }

                var finalLine = lines.Where(x => x.BusinessObject.BusinessEventId == lineId);

                // A row is ticked and linked only when exactly one summary row has that event id;
                // no match, or two or more matches, leaves the rows unchanged.
                if (finalLine.Count() == 1)
                {
                    finalLine.First().LinkedLine = new UICashPaymentEventElectronicPaymentLine(line);
                    finalLine.First().RemittanceCheckState = true;
                }

            }
        }

        #region Implementation of IPrepareElectronicPaymentsController

        public IEnumerable<IValidationResult> ProcessValidationWarnings()
        {
            // Validates against the first bank file format available for the record, or against
            // null when there is none, using the record's occurred and transmission dates and the
            // client's current time.
            IBankFileFormatOptions bankFormatOptions = this.GetBankFormatOptions().FirstOrDefault();
            return this.PaymentsService.Validate(this.DataRecord.BusinessObject, this.DataRecord.DateOccurred, this.DataRecord.TransmissionDate, DateUtility.NowForClient(), bankFormatOptions);
        }

        public IEnumerable<IValidationResult> ProcessValidationWarningsForOnline()
        {
            // The same validation as ProcessValidationWarnings, but against the service's online
            // format option instead of a bank file format.
            return this.PaymentsService.Validate(this.DataRecord.BusinessObject, this.DataRecord.DateOccurred, this.DataRecord.TransmissionDate, DateUtility.NowForClient(), this.PaymentsService.GetOnlineBankFormatOption());
        }

        public IEnumerable<IBankFileFormatOptions> GetBankFormatOptions()
        {
            return this.PaymentsService.GetBankFormatOptions(this.DataRecord.BusinessObject);
        }

        #endregion

        #region Implementation of IAccountController

        /// <summary>
        /// Reads the account from the context's reference cache, falling back to the account
        /// service, and wraps it in a UIAccount that is set up before it is returned.
        /// </summary>
        public UIAccount GetAccountById(int accountId)
        {
            IAccount account;
            if (!this.Context.TryGetReferenceObject(accountId, out account))
            {
                account = this.Context.CreateService<IAccountService>().GetItemById(accountId);
            }

            UIAccount accountModel = this.ConstructUIModel<IAccount, UIAccount>(account);
            this.SetupUIModel(accountModel);

            return accountModel;
        }

        /// <summary>
        /// Gets the account GUID.
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        public Guid GetAccountGuid(int accountId)
        {
            // Looks the account up the same way as GetAccountById. A null account gives
            // Guid.Empty, while a non-null account that is not the business-layer Account type
            // makes the direct cast throw.
            IAccount account;
            if (!this.Context.TryGetReferenceObject(accountId, out account))
            {
                account = this.Context.CreateService<IAccountService>().GetItemById(accountId);
            }

            var uid = ((VALNEVIK.Huxley.BusinessLayer.Entities.Account)account)?.UID;

            return uid ?? Guid.Empty;
        }

        #endregion

        /// <summary>
        /// Called after the container is successfully processed via the Presentation Controller.
        /// </summary>
        /// <remarks>
        /// This callback provides an opportunity for derived classes to perform any operations
        /// that needs to take place after the contianer has been processed. For example, update
        /// the local cache.
        /// </remarks>
        protected override void OnProcessContainerSuccess()
        {
            // Only a non-empty buffer is written. The account is then remembered as last used, so
            // the next new record defaults to it, before the base completes.
            if ((this.Context.BankFileBuffer != null) && (this.Context.BankFileBuffer.Length > 0))
            {
                this.WriteToBankFile(this.Context.BankFileBuffer);
            }

            this.LastUsedAccountId = this.DataRecord.BusinessObject.AccountId;
            base.OnProcessContainerSuccess();
        }

        /// <summary>
        /// Sets the container with obejcts to process.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="results">The results.</param>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // The base fills the container first. This method then returns early when the
            // container is of another type, already holds a cash payment, or the record cannot be
            // saved; otherwise it copies the record, mode, region and dates into it.
            base.SetContainerWithObjectsToProcess(container, results);               

            // Cast the base object container to prepare electronic payments container
            IPrepareElectronicPaymentsContainer prepareElectronicPaymentsContainer = container as IPrepareElectronicPaymentsContainer;
            if (prepareElectronicPaymentsContainer == null)
            {
                return;
            }

            // Check if the derived class has already worked on the container
            if (prepareElectronicPaymentsContainer.CashPayment != null)
            {
                return;
            }

            // Check if the top container can be processed
            if (this.DataRecord.CanPerformSave == false)
            {
                return;
            }

            prepareElectronicPaymentsContainer.CashPayment = this.DataRecord.BusinessObject;
            prepareElectronicPaymentsContainer.IsReversalMode = this.InReversalMode;
            prepareElectronicPaymentsContainer.ComplianceRegion = this.ComplianceRegion;
            prepareElectronicPaymentsContainer.TransmissionDate = DataRecord.TransmissionDate;
            prepareElectronicPaymentsContainer.DateOccurred = this.DataRecord.DateOccurred;
            // SaveBankFile is true only when no file path was chosen and IsBankFileSave is false.
            // For example, a path of "payments.txt" makes it false and sets FileExtension to
            // ".txt".
            prepareElectronicPaymentsContainer.SaveBankFile = String.IsNullOrEmpty(this.BankFilePath) && !IsBankFileSave;
            if (!String.IsNullOrEmpty(BankFilePath))
                prepareElectronicPaymentsContainer.FileExtension = Path.GetExtension(BankFilePath);

            IUIValidatableLocal validatable = this.DataRecord as IUIValidatableLocal;
            if (validatable != null)
            {
                // Local validation results from the record are appended to the caller's list.
                results.AddRange(validatable.ValidationResultsLocal());
            }
        }

        /// <summary>
        /// Does nothing without a path. FileMode.Create overwrites an existing file.
        /// </summary>
        private void WriteToBankFile(byte[] bankFileBuffer)
        {
            if (this.BankFilePath == null)
            {
                return;
            }

            try
            {
                using (FileStream fileStream = new FileStream(this.BankFilePath, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(bankFileBuffer, 0, bankFileBuffer.Length);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }
            catch (IOException ex)
            {
                if (MessageBoxAlert.Show(MessageBoxAlertType.Warning, ex.Message, MessageBoxAlertButtons.RetryCancel) == DialogResult.Retry)
                {
                    this.WriteToBankFile(bankFileBuffer);
                }
            }
        }

        public String EventIdRead
        {
            // Returns the cached id, fetching the next electronic payment id from the service only
            // when nothing has been cached yet.
            get { return _lastEventIdRead ?? (_lastEventIdRead = (ObjectService.GetNextElectronicPaymentEventId())); }
        }
        #endregion

        /// <summary>
        /// This method checks whether an account is set as the default account for electronic payments.
        /// </summary>
        /// <returns>True, if the account is set.</returns>
        public Boolean IsChequeAccountForElectronicPaymentsSet()
        {
            var setting = this.Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.ElectronicPayments);

            if (setting != null)
            {
                // A setting whose AccountId is null counts as not set.
                if (setting.AccountId != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When true, the container's SaveBankFile stays false even without a BankFilePath.
        /// </summary>
        public Boolean IsBankFileSave { get; set; } = false;

        public IEnumerable<KeyValuePair<Enum, String>> GetPaymentTypes()
        {
            // In the New Zealand region, the superannuation and PAYE types are left out. Each
            // remaining value is paired with its localised text, and the list is built
            // immediately.
            return Enum.GetValues(typeof(SelectedPaymentType)).Cast<SelectedPaymentType>().Where(paymentType => !this.Context.IsNzComplianceRegion
                                                || (paymentType != SelectedPaymentType.PaySuperanuation
                                                && paymentType != SelectedPaymentType.PayPAYE))
                                                .Select(paymentType => new KeyValuePair<Enum, String>(paymentType, paymentType.GetLocalisedText(this.ProductProfile))).ToList();
        }

        public PurplePayResponse OnlineProcess(ICashPaymentEvent paymentEvent, DateTime bankProcessingDate,
            DateTime systemProcessingDate)
        {
            // If there is no usable token for the logged-in user, a 500 response with empty fields
            // is returned and the context is never called.
            var access_token = IdamAuthenticator.GetTokenInfo(Context.CloudContext.LoggedInMyUsername);
            if (access_token == null || access_token.IsEmpty())
            {
                return new PurplePayResponse(HttpStatusCode.InternalServerError, "", "", "", "", "");
            }

          return Context.OnlineProcess(access_token, paymentEvent, bankProcessingDate, systemProcessingDate);
        }
        /// <summary>
        /// The company name is sent as Base64 of its UTF-8 bytes so any characters it holds survive
        /// in the URL; the other values are inserted as they are. Everything follows '#', so
        /// browsers keep it in the fragment rather than sending it to the server.
        /// </summary>
        public static void NavigateViaBrowser(PurplePayResponse response)
        {
            var launch = new BrowserUtility();

            var encodeCompanyName = Convert.ToBase64String(Encoding.UTF8.GetBytes(response.CompanyName));
            launch.LaunchWebBrowser(response.Url + $"#token={response.AccessToken}&companyId={response.CompanyId}&region={response.Region}&companyName={encodeCompanyName}");
        }

        /// <summary>
        /// The host comes from the PurplePayHost app setting. String interpolation writes the bool
        /// as "True" or "False", for example "{host}/triage?offline=True&amp;region=NZ".
        /// </summary>
        public void OnBoardingRedirecting(bool mode, string region)
        {
            var launch = new BrowserUtility();
            var host = ConfigurationManager.AppSettings["PurplePayHost"];
            launch.LaunchWebBrowser($"{host}/triage?offline={mode}&region={region}");
        }

        public void GotoManagePaymentPage()
        {
            // Opens the configured host root with no path or query.
            var launch = new BrowserUtility();
            var host = ConfigurationManager.AppSettings["PurplePayHost"];
            launch.LaunchWebBrowser(host);
        }

        public bool PurplePayAvailable()
        {
            // Delegates to the context's feature check for the integrated electronic payment
            // feature.
            return Context.FeatureIsEnabled(Features.IntregratedElectronicPayment, false);
        }

        /// <summary>
        /// Backing field for IdamAuthenticator, created on first use.
        /// </summary>
        private IIdamAuthenticator _idamAuthenticator;
    }
}
