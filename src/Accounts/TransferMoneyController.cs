/*
 * Runs the transfer-money form in several modes: plain create or edit, reversal, creating a due
 * recurring instance from a schedule entry, editing a recurring template, and creating from a
 * bank-feed statement line while matching transactions. The mode comes from EntInfo.Parameters,
 * read in OnAfterInitializedController and in IsCalledFrom. GetNewItem and GetDataObject fetch the
 * container for that mode and record its custom numbering and financial editability.
 * OnAfterDataRecordCreated then fills defaults from the parameters, the session store or a default
 * account search. On save the record is handed to the container, and the date and accounts are
 * written to the session store to default the next transfer.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.SpecificationInfo;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.Framework.Enums;
using VALNEVIK.Huxley.UI.API.Attributes;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Contracts;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.ControllerMode;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class TransferMoneyController : BaseControllerEvent<ITransferMoneyEventService, ITransferMoneyEvent,
        UITransferMoneyList, UITransferMoney>
    {
        #region Private Variables

        /// <summary>
        /// Set to true by OnAfterDataRecordLoaded for every load except edit-template mode, and
        /// exposed through DisplayingReloadedTransfer.
        /// </summary>
        private bool _displayingReloadedTransfer;
        /// <summary>
        /// Holds the schedule entry only in Recurring mode. GetNewItem uses its ActionId, and
        /// SetReferenceAndEventId uses it to decide whether to keep the template's custom number.
        /// </summary>
        private IScheduleList _recurringSource;
        private int? _lastSavedTransferMoneyId;
        /// <summary>
        /// Holds either the next server event id or a template's custom number. EventIdRead fills
        /// it lazily.
        /// </summary>
        private string _lastEventIdRead;
        private bool _useCustomNumber;
        /// <summary>
        /// Copied from whichever container was last fetched. It feeds TransactionsCantBeChanged.
        /// </summary>
        private bool _isFinanciallyEditable;
        /// <summary>
        /// Caches IsCalledFrom's inspection of the parameters, so the parameters are examined only
        /// once.
        /// </summary>
        private CallingForm? _isCalledFrom;
        #endregion

        #region Public Properties

        /// <summary>
        /// Narrows the base context by a direct cast, which throws InvalidCastException if the base
        /// context is another type.
        /// </summary>
        public Model.Context.ITransferMoneyEventContext Context
        {
            get { return (Model.Context.ITransferMoneyEventContext)base.Context; }
        }

        public bool IsInRecurringMode { get; set; }
        public IScheduleList EditTemplateSource { get; private set; }
        public bool IsInEditTemplateMode { get; set; }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // These four flags are reset before the parameters are read, so a mode from an earlier
            // initialization does not carry over.
            MustExitOnSave = false;
            IsInRecurringMode = false;
            _recurringSource = null;
            IsInEditTemplateMode = false;

            // Matching passes a statement line and a UIAccount, not schedule parameters, so it
            // skips the mode detection below.
            if (IsCalledFrom(CallingForm.MatchTransactions))
            {
                // In MatchTransactions we don't get the related account selected like here
                // It's handled on OnAfterDataRecordCreated where we assign the related account
                // (AccountTo is initiated as per settings instead this would default to when using spend/receive)
                return;
            }

            var parameters = EntInfo.Parameters;
            // Fewer than two parameters leaves the controller in plain create/edit mode.
            if (parameters == null || parameters.Count() < 2)
            {
                return;
            }

            if (parameters[0] is UIAccountLookup && parameters[1] is UIAccountLookup)
            {
                // Parameters have been provided but no recurring or template event situation
                return;
            }

            var recurringSource = parameters[0] as IScheduleList;
            // A plain `as` to a nullable enum yields null when the second parameter is not a
            // TransferMoneyActionParameter, and the check below treats that as plain mode.
            var loadType = parameters[1] as TransferMoneyActionParameter?;
            if (recurringSource == null || loadType == null || recurringSource.TemplateType != TemplateType.TransferMoneyEvent)
            {
                return;
            }

            // Any other action value also leaves plain mode in place. Both handled cases set
            // MustExitOnSave, which drives IsCloseAfterSaveNeeded and the numbering choice in
            // SetReferenceAndEventId.
            switch (loadType.Value)
            {
                case TransferMoneyActionParameter.Recurring:
                    _recurringSource = recurringSource;
                    IsInRecurringMode = true;
                    MustExitOnSave = true;
                    break;
                case TransferMoneyActionParameter.Edit:
                    EditTemplateSource = recurringSource;
                    IsInEditTemplateMode = true;
                    MustExitOnSave = true;
                    break;
            }
        }

        protected override void OnAfterDataRecordCreated(UITransferMoney dataRecord)
        {
            // In match mode, only the statement-line defaults are applied. The reference, the
            // session-store date and accounts, and the empty memo below are all skipped.
            if (IsCalledFrom(CallingForm.MatchTransactions))
            {
                SetBankFeedStatementLineDefaults(dataRecord);
                return;
            }

            SetReferenceAndEventId(dataRecord);
            // The date defaults to the last saved transfer date, falling back to today; see
            // InitializeDateOccurred.
            dataRecord.TransferDate = InitializeDateOccurred();

            if (IsInRecurringMode)
            {
                // Skip over trying to initialize the accounts with values in sensible way
                // This will happen in OnAfterDataRecordLoaded for recurring scenario
                return;
            }

            var parameters = EntInfo.Parameters;

            // Two account lookups from the caller are used as they are. Otherwise both accounts
            // come from the last save's session-store ids.
            if (parameters != null && parameters[0] is UIAccountLookup && parameters[1] is UIAccountLookup)
            {
                dataRecord.AccountFrom = (UIAccountLookup)((object[])EntInfo.Parameters)[0];
                dataRecord.AccountTo = (UIAccountLookup)((object[])EntInfo.Parameters)[1];
            }
            else
            {
                SetFromAccountUsingSessionStore(dataRecord);
                SetToAccountUsingSessionStore(dataRecord);
            }

            // Only the from account gets a final fallback, so AccountTo can stay null when the
            // session store has nothing usable.
            if (dataRecord.AccountFrom == null)
            {
                dataRecord.AccountFrom = GetDefaultFromAccount();
            }

            // We only support empty memo for create scenarios where we don't have a source memo to carry across
            dataRecord.Memo = Languages.TransferMoney_EmptyMemoText;
        }

        public bool IsBankStatementLineWithdrawal
        {
            get
            {
                // Valid only in match mode. Any other first parameter makes this throw
                // ArgumentException.
                var bankStatementLine = ((object[])EntInfo.Parameters)[0] as UIBankFeedStatementLine;
                if (bankStatementLine == null)
                {
                    throw new ArgumentException("bankStatementLine");
                }

                return bankStatementLine.Withdrawal.HasValue;
            }
        }

        private void SetBankFeedStatementLineDefaults(UITransferMoney dataRecord)
        {
            if (dataRecord == null)
            {
                throw new ArgumentException("dataRecord");
            }

            var bankStatementLine = ((object[])EntInfo.Parameters)[0] as UIBankFeedStatementLine;
            if (bankStatementLine == null)
            {
                throw new ArgumentException("bankStatementLine");
            }

            // The direction follows which side of the statement line is set. For example, a
            // withdrawal of 50 gives Amount 50 and the matched bank account as AccountFrom. A
            // deposit puts the bank account in AccountTo, with the other side coming from the
            // session store.
            bool isWithdrawal = bankStatementLine.Withdrawal.HasValue;
            dataRecord.Memo = bankStatementLine.DescriptionDisplay;
            dataRecord.Amount = isWithdrawal
                ? bankStatementLine.Withdrawal.GetValueOrDefault()
                : bankStatementLine.Deposit.GetValueOrDefault();
            dataRecord.TransferDate = bankStatementLine.Date;
            SetFromOrToAccount(dataRecord, isWithdrawal);
        }

        private void SetFromOrToAccount(UITransferMoney dataRecord, bool useFromAccount)
        {
            // The second parameter is cast directly to UIAccount. IsCalledFrom has already checked
            // its type in the match path.
            var uiAccount = (UIAccount)((object[])EntInfo.Parameters)[1];
            var bankAccountLookup = GetAccountLookup(uiAccount.Id);
            if (useFromAccount)
            {
                dataRecord.AccountFrom = bankAccountLookup;
                SetToAccountUsingSessionStore(dataRecord);
            }
            else
            {
                dataRecord.AccountTo = bankAccountLookup;
                SetFromAccountUsingSessionStore(dataRecord);
            }
        }

        /// <summary>
        /// If we have the account selected on the last event we want to default it to this account
        /// </summary>
        /// <param name="dataRecord"></param>
        private void SetToAccountUsingSessionStore(UITransferMoney dataRecord)
        {
            // The stored id comes from OnProcessContainerSuccess. If no id is stored, or the
            // context can no longer resolve it, AccountTo is left as it was.
            var selectedAccountTo = Context.SessionStore.GetInt(StoreKeys.TransferMoneyAccountTo);
            if (selectedAccountTo.HasValue)
            {
                var accountTo = GetAccountLookup(selectedAccountTo.Value);
                if (accountTo != null)
                {
                    ((UIObject)accountTo).SetContext(Context);
                    dataRecord.AccountTo = accountTo;
                }
            }
        }

        /// <summary>
        /// If we have the account selected on the last event we want to default it to this account
        /// </summary>
        /// <param name="dataRecord"></param>
        private void SetFromAccountUsingSessionStore(UITransferMoney dataRecord)
        {
            // Same rule as SetToAccountUsingSessionStore, applied to the from account.
            var selectedAccountFrom = Context.SessionStore.GetInt(StoreKeys.TransferMoneyAccountFrom);
            if (selectedAccountFrom.HasValue)
            {
                var accountFrom = GetAccountLookup(selectedAccountFrom.Value);
                if (accountFrom != null)
                {
                    ((UIObject)accountFrom).SetContext(Context);
                    dataRecord.AccountFrom = accountFrom;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the context cannot resolve the id, and the callers
        /// skip assignment in that case.
        /// </summary>
        private UIAccountLookup GetAccountLookup(int uiAccountId)
        {
            IAccountLookup accountFrom;
            if (!Context.TryGetLookupObject(uiAccountId, out accountFrom))
            {
                return null;
            }

            return new UIAccountLookup(accountFrom);
        }

        /// <summary>
        /// Only a recurring instance, which is the only case where _recurringSource is set, keeps
        /// the template's number. For example, with UseCustomNumber true, Reference becomes the
        /// custom number stored by GetNewItem. Every other case, including edit-template mode,
        /// clears Reference and caches the next server event id.
        /// </summary>
        private void SetReferenceAndEventId(UITransferMoney dataRecord)
        {
            var createNumberFromServer = true;
            if (MustExitOnSave || IsInRecurringMode)
            {
                if (_recurringSource != null)
                {
                    dataRecord.Reference = _lastEventIdRead;
                    // _useCustomNumber comes from the recurring container, so GetNewItem must have
                    // run before this for the value to be current.
                    createNumberFromServer = !_useCustomNumber;
                }
            }

            // If we recurring or template with system auto-numbering, we overwrite and go to server
            // If we regular event creation, we want to go to server still
            if (createNumberFromServer)
            {
                dataRecord.Reference = null;
                _lastEventIdRead = Context.GetContainerObject().NextEventId;
            }
        }

        protected override void OnAfterDataRecordLoaded(UITransferMoney dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            _displayingReloadedTransfer = false;
            // The flag is copied onto the loaded record so the record knows it is being edited as
            // a template.
            DataRecord.IsInEditTemplateMode = IsInEditTemplateMode;
            if (IsInEditTemplateMode)
            {
                // A template being edited shows the default date instead of a stored one.
                dataRecord.TransferDate = InitializeDateOccurred();

                return;
            }

            _displayingReloadedTransfer = true;
        }

        [Dependency]
        public override ITransferMoneyEvent GetNewItem()
        {
            ITransferMoneyEventContainer container;
            // A recurring instance is built from the schedule's due action. The container also
            // supplies the custom number and editability that later numbering and locking rely on.
            // If no container is found, null is returned.
            if (IsInRecurringMode)
            {
                // recurringSource.ActionId refers to the action that is due (If this is more than 60 days overdue, this will source the correct template action to use)
                container = Context.GetContainerObjectByActionId(_recurringSource.ActionId);
                if (container != null)
                {
                    if (container.UseCustomNumber)
                    {
                        _lastEventIdRead = container.CustomNumber;
                    }
                    
                    _useCustomNumber = container.UseCustomNumber;
                    _isFinanciallyEditable = container.IsFinanciallyEditable;
                }
            }
            else
            {
                container = Context.GetNewContainerObject();
            }
            
            return container != null ? container.TransferMoneyEvent : null;
        }

        [Dependency]
        public override ITransferMoneyEvent GetDataObject()
        {
            ITransferMoneyEventContainer container;
            // Edit-template mode loads by the schedule's ActionId. Otherwise a null EntInfo.Id
            // returns null and nothing is loaded, and reversal mode asks for the reversal
            // container of that id.
            if (IsInEditTemplateMode)
            {
                container = Context.GetContainerObjectByActionId(EditTemplateSource.ActionId);
                if (container != null)
                {
                    if (container.UseCustomNumber)
                    {
                        _lastEventIdRead = container.CustomNumber;
                    }
            
                    // When template has a reference, we don't allow them to edit
                    _useCustomNumber = container.UseCustomNumber;
                    _isFinanciallyEditable = container.IsFinanciallyEditable;
                }
            }
            else
            {
                if (EntInfo.Id == null)
                {
                    return null;
                }

                container = InReversalMode
                    ? Context.GetReversalContainerObject(Convert.ToInt32(EntInfo.Id))
                    : Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
                if (container != null)
                {
                    _isFinanciallyEditable = container.IsFinanciallyEditable;
                }
            }
            // A missing container or event is raised with the SpendMoneyEventNotFound code.
            if (container == null || container.TransferMoneyEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.SpendMoneyEventNotFound);
            }
            return container.TransferMoneyEvent;
        }

        public bool DisplayingReloadedTransfer
        {
            get { return _displayingReloadedTransfer; }
        }

        /// <summary>
        /// Templates are always editable here. Otherwise the transfer is locked when the company
        /// disallows changing transactions or the event is not financially editable. Without
        /// preferences it is not locked.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get
            {
                if (IsInEditTemplateMode)
                {
                    return false;
                }

                return CompanyPreferences != null && (!CompanyPreferences.ChangeableTransactions || !_isFinanciallyEditable);
            }
        }

        public bool CategoryTrackingOn
        {
            get { return CompanyPreferences != null && CompanyPreferences.TrackCategories; }
        }

        public bool ShowCurrency
        {
            get { return CompanyPreferences != null && CompanyPreferences.UseMultiCurrency; }
        }

        #endregion Public Properties

        public void ResetSpendMoney()
        {
            ResetData();
        }

        /// <summary>
        /// Nothing is added when the container is not a transfer container or the record cannot be
        /// saved. Otherwise the business object, the template flag and, for templates, the
        /// schedule's ActionId go to the container, and the record's local validation results are
        /// appended.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            ITransferMoneyEventContainer transferMoney = container as ITransferMoneyEventContainer;

            if (transferMoney == null)
            {
                return;
            }

            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            transferMoney.TransferMoneyEvent = DataRecord.BusinessObject;
            transferMoney.IsInEditTemplateMode = IsInEditTemplateMode;
            if (IsInEditTemplateMode)
            {
                transferMoney.ActionId = EditTemplateSource.ActionId;
            }
            DataRecord.ResetIsDirty(); // in case user clicked back and made a change, we are resetting the dirty state of the object 
            results.AddRange(DataRecord.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            // The order matters: the date and accounts are stored and the saved id is captured
            // before ResetSpendMoney clears the form.
            base.SaveChangesOnAfterSaveSuccess();

            if (DataRecord.TransferDate.HasValue)
            {
                Context.SessionStore.SetDateTime(StoreKeys.TransferMoneyDateTime, DataRecord.TransferDate.Value);
            }
            
            // These ids become the defaults read by the session-store setters on the next create.
            Context.SessionStore.SetInt(StoreKeys.TransferMoneyAccountFrom, DataRecord.AccountFrom.Id);
            Context.SessionStore.SetInt(StoreKeys.TransferMoneyAccountTo, DataRecord.AccountTo.Id);
                        
            _lastSavedTransferMoneyId = Context.SavedTransferMoneyId;
            ResetSpendMoney();
        }

        public int? GetFormReturnValue()
        {
            // After a save this returns the saved transfer's id; before any save it returns the
            // loaded record's id.
            return _lastSavedTransferMoneyId ?? DataRecord.Id; // Null assigned for adding a new Transfer Money, otherwise return edit ID
        }

        protected override void OnAfterLoadReversal(UITransferMoney orginal)
        {
            base.OnAfterLoadReversal(orginal);
            // Clearing the reference lets the reversal get its own number. The memo names the
            // original reference and its short-formatted date in the context culture, and a
            // missing date formats as the default DateTime.
            DataRecord.Reference = null;
            DataRecord.Memo = string.Format(Languages.Transaction_ReversalMemoText, orginal.Reference, orginal.TransferDate.GetValueOrDefault().GetFormattedDateShort(Context.Culture));
        }

        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            // Only the first validation results of the record are returned.
            return DataRecord.FirstValidationResults();
        }

        public IEnumerable<IValidationResult> GetTemplateValidationResults()
        {
            var templateService = Context.CreateService<ITransferMoneyTemplateService>();
            // The template is built from the current business object without saving it. The `as`
            // cast gives null if the service returns another template type.
            var template = templateService.CreateTemplateFromEvent(DataRecord.BusinessObject)
                as ITransferMoneyEventTemplate;
            return templateService.Validate(template);
        }

        public bool MustExitOnSave
        {
            get;
            private set;
        }

        public string EventIdRead
        {
            // On first read with nothing cached, the next server event id is fetched and kept.
            get { return _lastEventIdRead ?? (_lastEventIdRead = Context.GetContainerObject().NextEventId); }
        }

        #region Class Specific Private Methods
        private UIAccountLookup GetDefaultFromAccount()
        {
            using (var lookupController = ConstructController<AccountLookupController>())
            {
                // The fallback order is: first an active non-header bank account, then an active
                // non-header credit card, then an inactive non-header bank account. The result is
                // null when none match.
                var defaultAccount = lookupController.GetDefaultAccountLookup(
                    account => account.SubType == SubAccountType.BankAccount && !account.IsInactiveAccount && !account.IsHeader) ??
                    lookupController.GetDefaultAccountLookup(
                        account => account.SubType == SubAccountType.CreditCard && !account.IsInactiveAccount && !account.IsHeader) ??
                    lookupController.GetDefaultAccountLookup(
                        account => account.SubType == SubAccountType.BankAccount && account.IsInactiveAccount && !account.IsHeader);
                return defaultAccount;
            }
        }

        private DateTime InitializeDateOccurred()
        {
            var defaultDate = Context.SessionStore.GetDateTime(StoreKeys.TransferMoneyDateTime);
            // A missing stored date, or one earlier than the SQL datetime minimum, is replaced by
            // today's client date.
            if (!defaultDate.HasValue || defaultDate.Value < SqlDateTime.MinValue.Value)
            {
                defaultDate = DateUtility.TodayForClient();
            }

            return defaultDate.Value;
        }

        #endregion Class Specific Private Methods

        #region Match Transactions calling scenario

        public bool IsCloseAfterSaveNeeded
        {
            get
            {
                // Match mode and recurring or template mode all close the form after saving.
                return IsCalledFrom(CallingForm.MatchTransactions) || MustExitOnSave;
            }
        }

        public bool IsCalledFrom(CallingForm formToCheck)
        {
            // The answer is worked out once and cached. Only MatchTransactions or Unknown is ever
            // stored, so asking about any other form returns false.
            if (_isCalledFrom.HasValue)
            {
                return _isCalledFrom.Value == formToCheck;
            }
            _isCalledFrom = CallingForm.Unknown;
            if ((object[])EntInfo.Parameters != null)
            {
                if ((object[])EntInfo.Parameters != null && ((object[])EntInfo.Parameters).Count() >= 2)
                {
                    // Match mode needs a statement line first and a UIAccount second, the same
                    // shape that SetBankFeedStatementLineDefaults and SetFromOrToAccount read.
                    if (((object[])EntInfo.Parameters)[0] is UIBankFeedStatementLine)
                    {
                        if (((object[])EntInfo.Parameters)[1] is UIAccount)
                        {
                            _isCalledFrom = CallingForm.MatchTransactions;
                        }
                    }
                }
            }

            return _isCalledFrom == formToCheck;
        }
        #endregion
    }
}
