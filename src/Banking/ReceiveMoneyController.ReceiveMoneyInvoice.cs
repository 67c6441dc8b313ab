/*
 * Loads, creates and defaults the Receive Money record. GetNewItem and GetDataObject fetch a
 * container from the context by reset parameters, action id or record id. The OnAfter hooks then
 * fill the UI record from container data, session-remembered values and the entry parameters. In
 * OnAfterDataRecordCreated the order matters: event number and date first, then helper-object or
 * account parameters, remembered account and currency, fallback account lookup and account
 * balance, and finally bank or feed statement line values, which overwrite the earlier date, memo
 * and account. Reversal loading negates the original amounts and starts a new event number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public partial class ReceiveMoneyController
    {
        /// <summary>
        /// Assumes parameter 0 is a bank statement line and parameter 1 may be an account. Each of
        /// the deposit, description and reference is copied only when it is present, while the date
        /// is always copied.
        /// </summary>
        private void SetBankStatementLineDefaults(UICashReceiptEvent dataRecord)
        {
            var line = (UIBankStatementLine)EntInfo.Parameters[0];

            if (line.Deposit != null)
            {
                dataRecord.ReceivedAmount = (decimal)line.Deposit;
            }
            dataRecord.DateOccurred = line.Date;

            if (line.Description != null)
            {
                dataRecord.Memo = line.Description;
            }

            if (line.Reference != null)
            {
                dataRecord.EventId = line.Reference;
            }

            // The account is applied only when parameter 1 really is a UI account; otherwise the
            // record keeps the account already chosen.
            if (EntInfo.Parameters[1] is UIAccount)
            {
                if ((UIAccount)EntInfo.Parameters[1] != null)
                {
                    dataRecord.Account = (UIAccount)EntInfo.Parameters[1];
                }
            }
        }

        /// <summary>
        /// Feed lines seed the amount, date and memo like statement lines do. They do not seed the
        /// event id.
        /// </summary>
        private void SetBankFeedStatementLineDefaults(UICashReceiptEvent dataRecord)
        {
            var line = (UIBankFeedStatementLine)EntInfo.Parameters[0];

            if (line.Deposit != null)
            {
                dataRecord.ReceivedAmount = (decimal)line.Deposit;
            }
            dataRecord.DateOccurred = line.Date;

            if (line.DescriptionDisplay != null)
            {
                // Line breaks are removed so a multi-line feed description fits on a single memo
                // line.
                dataRecord.Memo = line.DescriptionDisplay.Replace(Environment.NewLine, string.Empty);
            }

            // Feed receipts are always treated as tax inclusive, whatever was remembered for the
            // session.
            dataRecord.IsTaxInclusive = true;

            if (EntInfo.Parameters[1] is UIAccount)
            {
                if ((UIAccount)EntInfo.Parameters[1] != null)
                {
                    dataRecord.Account = (UIAccount)EntInfo.Parameters[1];
                }
            }
        }

        /// <summary>
        /// Copies header fields from the helper object passed as parameter 0. A memo is copied only
        /// when present.
        /// </summary>
        private void LoadReceiveMoneyEventRecordFromHelperObject()
        {
            var helperObject = (UIReceiveMoneyHelperObject)EntInfo.Parameters[0];
            DataRecord.Account = helperObject.EventAccount;
            DataRecord.DateOccurred = helperObject.DateOccurred;
            DataRecord.Category = helperObject.Category;
            DataRecord.EventId = helperObject.EventId;
            DataRecord.Card = helperObject.Card;

            if (helperObject.Memo != null)
            {
                DataRecord.Memo = helperObject.Memo;
            }

            DataRecord.ReceivedAmount = helperObject.EventAmount;

            // A positive LineAccountId adds one line for the full event amount on that account and
            // job.
            if (helperObject.LineAccountId > 0)
            {
                var newLines = new List<ICashReceiptEventLineBase> {ObjectService.GetNewLine()};
                newLines[0].AccountId = helperObject.LineAccountId;
                newLines[0].JobId = helperObject.JobId;

                var line = new UICashReceiptEventLine(newLines[0]);
                // The context, validator and parent event are wired in before the line is added to
                // the record.
                line.SetContext(Context);
                line.SetValidator(ObjectService);
                line.InjectParentUIEvent(DataRecord);
                DataRecord.Lines.Add(line);
                DataRecord.IsTaxInclusive = true;
                // Tax code and amount are set after the line is attached and tax-inclusive mode is
                // on.
                line.TaxCode = helperObject.TaxCode;
                line.Amount = helperObject.EventAmount;
            }
        }

        private UIPaymentMethod _uimethod;

        /// <summary>
        /// Lazily resolves the stored payment method id. The container's list of payment methods is
        /// searched first, and the payment method service is used only when the list lacks that id.
        /// The setter caches the value and stores its id; a null only clears the cache and leaves
        /// the stored id in place.
        /// </summary>
        public UIPaymentMethod LastUsedPaymentMethod
        {
            get
            {
                if (_uimethod == null)
                {
                    int? paymentTypeId = Context.SessionStore.GetInt(StoreKeys.ReceiveMoneyPayment);
                    if (paymentTypeId.HasValue)
                    {
                        IPaymentMethod entity = null;
                        IReceiveMoneyContainer container = Context.GetContainerObject();

                        if (container.AllPaymentMethods != null)
                        {
                            entity = container.AllPaymentMethods.FirstOrDefault(i => i.Id == paymentTypeId.Value);
                        }

                        if (entity == null)
                        {
                            var service = Context.CreateService<IPaymentMethodService>(false);
                            if (service != null)
                            {
                                entity = service.GetItemById(paymentTypeId.Value);
                            }
                        }

                        _uimethod = ConstructUIModel<IPaymentMethod, UIPaymentMethod>(entity);
                    }
                    
                }
                return _uimethod;
            }
            set
            {
                _uimethod = value;
                if (value == null)
                {
                    return;
                }
                Context.SessionStore.SetInt(StoreKeys.ReceiveMoneyPayment, value.Id);
            }
        }

        /// <summary>
        /// Defaults to today for the client when nothing is stored. It is updated after each
        /// successful add.
        /// </summary>
        public DateTime LastUsedDateOccurred
        {
            get
            {
                return SessionStore.GetDateTime(StoreKeys.ReceiveMoneyOccured, DateUtility.TodayForClient());
            }
            set
            {
                SessionStore.SetDateTime(StoreKeys.ReceiveMoneyOccured, value);
            }
        }

        /// <summary>
        /// The account comes from parameter 0 when it is a UI account, and otherwise from the
        /// session's last-used receive account. The action id comes from the recurring source only
        /// in recurring mode, and is 0 otherwise.
        /// </summary>
        private IReceiveMoneyResetParameters GetResetParameters()
        {
            UIAccount account = EntInfo.GetParameter<UIAccount>(0);
            var actionId = IsInRecurringMode ? _recurringSource.ActionId : 0;

            int? accountId = account == null
                                 ? SessionStore.GetInt(StoreKeys.ReceivePaymentAccount)
                                 : account.Id;

            return new ReceiveMoneyResetParameters
                   {
                       ActionId = actionId,
                       AccountId = accountId
                   };
        }

        /// <summary>
        /// Builds a fresh container from the reset parameters and applies the currency's manual
        /// rate. It also records whether the container asked for the template to be updated on
        /// save.
        /// </summary>
        public override ICashReceiptEvent GetNewItem()
        {
            IReceiveMoneyResetParameters resetParameters = GetResetParameters(); 

            IReceiveMoneyContainer container = Context.GetNewContainerObject(resetParameters);

            if (container != null)
            {
                this.SetCurrencyExchangeRateIfRequired(container.CashReceiptEvent);
            }

            _updateTemplateOnSave = container.UpdateTemplateOnSave;
            return container.CashReceiptEvent;
        }

        /// <summary>
        /// In template-editing mode the record is loaded by action id. Otherwise a missing id gives
        /// null, reversal mode loads a reversal container and takes its next event number, and the
        /// normal path loads by id. A missing container or event raises DataNotFoundError.
        /// </summary>
        public override ICashReceiptEvent GetDataObject()
        {
            IReceiveMoneyContainer container;
            if (IsInEditTemplateMode)
            {
                container = Context.GetContainerObjectByActionId(_actionId);
                if (container != null)
                {
                    this.SetCurrencyExchangeRateIfRequired(container.CashReceiptEvent);
                }
            }
            else
            {
                if (EntInfo.Id == null)
                    return null;

                if (InReversalMode)
                {
                    container = Context.GetReversalContainerObject(Convert.ToInt32(EntInfo.Id));
                    _lastEventIdRead = container.NextEventId;
                }
                else
                    container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
            }

            if (container == null || container.CashReceiptEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.DataNotFoundError);
            }

            return container.CashReceiptEvent;
        }

        /// <summary>
        /// The original amounts are negated in both currencies, for example 150.00 becomes -150.00,
        /// so the reversal cancels the original. The event number is cleared and a new one is
        /// fetched.
        /// </summary>
        protected override void OnAfterLoadReversal(UICashReceiptEvent orginal)
        {
            DataRecord.ReceivedAmount = orginal.ReceivedAmount * -1;
            DataRecord.ReceivedAmountForeign = orginal.ReceivedAmountForeign * -1;
            DataRecord.EventId = null;
            _lastEventIdRead = ObjectService.GetNextEventId();
            // The memo is built from the localised reversal text, the original event number and
            // the original date in short format.
            DataRecord.Memo = string.Format(Languages.Transaction_ReversalMemoText,
                                            orginal.EventId,
                                            LocalisationUtils.GetFormattedDateShort(orginal.DateOccurred, Context.Culture));
            DataRecord.IsTaxInclusive = orginal.IsTaxInclusive;
            // The payment method is locked on reversals; details and receipt status are copied
            // unchanged.
            DataRecord.IsEditPaymentMethodAllowed = false;
            DataRecord.PaymentDetails = orginal.PaymentDetails;
            DataRecord.ReceiptStatus = orginal.ReceiptStatus;
        }

        /// <summary>
        /// Runs after an existing record is loaded. Editing the payment method is allowed only when
        /// transactions can be changed and the record is financially editable.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UICashReceiptEvent dataRecord)
        {
            IReceiveMoneyContainer container = Context.GetContainerObject();
             _lastEventIdRead = container.NextEventId;
           
            // Prefers the container's editability flag and falls back to the service check.
            // Despite its name, finanacialLocked is true when the record is editable.
            var finanacialLocked = container.IsFinanciallyEditable ?? ObjectService.IsFinanciallyEditable(dataRecord.BusinessObject);

            if (TransactionsCantBeChanged || !finanacialLocked)
            {
                dataRecord.IsEditPaymentMethodAllowed = false;
            }
            else
            {
                dataRecord.IsEditPaymentMethodAllowed = true;
            }

            dataRecord.IsInEditTemplateMode = IsInEditTemplateMode;

            //Inject Account Balance
            if (dataRecord.Account != null && container.AccountBalance != null)
            {
                dataRecord.InjectAccountBalance(container.AccountBalance);
            }

            // Template edits take the remembered date rather than the template's stored date.
            if (IsInEditTemplateMode)
            {
                InitializeDateOccurred(dataRecord);
            }

            InitializeLocalizedTaxLabel(dataRecord);
        }

        private void InitializeLocalizedTaxLabel(UICashReceiptEvent dataRecord)
        {
            // New Zealand files use the NZ tax label; every other region uses the AU label.
            dataRecord.LocalizedTaxLabel = this.ComplianceRegion == ComplianceRegion.NewZealand
                ? Languages.RecordJournal_Tax_NZ
                : Languages.RecordJournal_Tax_AU;
        }

        /// <summary>
        /// Builds the defaults for a brand-new record. Later steps overwrite earlier ones, so
        /// statement line values take precedence over remembered values.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICashReceiptEvent dataRecord)
        {
            InitializeLocalizedTaxLabel(dataRecord);

            IReceiveMoneyContainer container = Context.GetContainerObject();

            bool customNumberPopulated = false;

            // For scheduled or exit-on-save flows the create-from-template action is found; the
            // container's copy is used when its id matches, and otherwise it is fetched by id.
            // When that action uses a custom number, the number becomes the event id.
            if (MustExitOnSave || IsInRecurringMode)
            {
                if (_recurringSource != null)
                {
                    ICreateFromTemplateAction action = container.CreateFromTemplateAction;

                    if (action == null || action.Id != _recurringSource.ActionId)
                    {
                        action = Context.CreateService<ICreateFromTemplateActionService>(false).
                            GetItemById(_recurringSource.ActionId);
                    }

                    if (action != null && action.UseCustomNumber)
                    {
                        dataRecord.EventId = action.CustomNumber;
                        _lastEventIdRead = action.CustomNumber;
                        customNumberPopulated = true;
                    }
                }
            }

            // Without a custom number the event id stays empty and the container's next number is
            // shown instead.
            if (!customNumberPopulated)
            {
                dataRecord.EventId = null;
                _lastEventIdRead = container.NextEventId;
            }

            InitializeDateOccurred(dataRecord);

            // Recurring receipts keep the template's tax-inclusive setting and receipt status
            // instead of the session values.
            if (!IsInRecurringMode)
            {
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
                dataRecord.ReceiptStatus = LastUsedReceiptStatus;
            }

            if (EntInfo.Parameters != null)
            {
                // A helper object as parameter 0 fills the record from that object and returns
                // early. This skips the account, currency, payment method and statement line
                // defaults below.
                if (EntInfo.Parameters[0] is UIReceiveMoneyHelperObject)
                {
                    LoadReceiveMoneyEventRecordFromHelperObject();
                    dataRecord.IsEditPaymentMethodAllowed = true;
                    return;
                }
            }

            if (EntInfo.Parameters != null)
            {
                // Opening with an account as parameter 0 pins that account and turns off
                // undeposited funds grouping for the session.
                if (EntInfo.Parameters[0] is UIAccount)
                {
                    dataRecord.Account = (UIAccount) EntInfo.Parameters[0];
                    LastUsedUndepositedFundsOption = false; //override undeposited transaction on navigation
                }
            }

            dataRecord.CreatedByScreen = UIViewType.ReceiveMoney;

            if (!IsInEditTemplateMode)
            {
                // Outside template editing, a record still without an account gets the last-used
                // account, taken from the reference cache or the account service.
                if (LastUsedAccountId != null && dataRecord.Account == null)
                {
                    IAccount account;
                    if (!Context.TryGetReferenceObject(LastUsedAccountId.Value, out account))
                    {
                        account = Context.CreateService<IAccountService>(false).GetItemById(LastUsedAccountId.Value);
                    }

                    UIAccount accountModel = ConstructUIModel<IAccount, UIAccount>(account);
                    accountModel.SetContext(this.Context);
                    dataRecord.Account = accountModel;
                    this.SetupUIModel(dataRecord.Account);
                }

                if (!this.IsInRecurringMode && this.LastUsedCurrencyInfo != null && dataRecord.Account != null)
                {
                    // The remembered currency is reapplied only to a local account or when it
                    // matches the record's currency, so a foreign account keeps its own currency.
                    if (!dataRecord.Account.IsForeignCurrency || (dataRecord.ForeignCurrencyId == this.LastUsedCurrencyInfo.CurrencyId))
                    {
                        ModelUtils.SetCurrency(dataRecord, this.LastUsedCurrencyInfo.CurrencyId, this.LastUsedCurrencyInfo.CurrencyCode, this.LastUsedCurrencyInfo.ExchangeRate);
                    }
                }
            }

            if (LastUsedPaymentMethod != null && !IsInRecurringMode)
            {
                dataRecord.PaymentMethod = LastUsedPaymentMethod;
            }
            // Fallback when no account has been chosen yet: the first active registered account,
            // and failing that the first active undeposited funds account, from the
            // other-money-receipts list including foreign accounts.
            if (dataRecord.Account == null)
            {
                using (var accountLookupController = ConstructController<AccountLookupController>())
                {
                    accountLookupController.ShowForeignAccounts = true;
                    accountLookupController.AccListType = AccountListType.OtherMoneyReceipts;
                    dataRecord.Account =
                        accountLookupController.GetDefaultAccount(account =>
                                                                  account.SubType == SubAccountType.RegisteredAccount &&
                                                                  account.IsInactiveAccount == false) ??
                        accountLookupController.GetDefaultAccount(account =>
                                                                  account.SubType == SubAccountType.UndepositedFundsAccount &&
                                                                  account.IsInactiveAccount == false);
                }
            }

            if (dataRecord.Account != null && container.AccountBalance != null)
            {
                dataRecord.InjectAccountBalance(container.AccountBalance);
            }

            if(EntInfo.Parameters != null)
            {
                // Statement line defaults need a line and an account parameter. They run last so
                // their date, memo and account take precedence.
                if (EntInfo.Parameters.Count() >= 2)
                {
                    if (EntInfo.Parameters[0] is UIBankStatementLine)
                    {
                        SetBankStatementLineDefaults(dataRecord);
                    }

                    if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
                    {
                        SetBankFeedStatementLineDefaults(dataRecord);
                    }
                }
            }

            dataRecord.IsEditPaymentMethodAllowed = true;            
        }

        /// <summary>
        /// Detaches the context from the cached undeposited funds account before the base cleanup
        /// runs.
        /// </summary>
        protected override void Cleanup()
        {
            if (_defaultUndepositedFunds != null)
            {
                _defaultUndepositedFunds.SetContext(null);
            }

            base.Cleanup();
        }

        /// <summary>
        /// Template editing always reports unsaved changes, so leaving the form prompts for a save.
        /// </summary>
        public override bool RequireSaveChanges()
        {
            if (IsInEditTemplateMode)
            {
                return true;
            }
            return base.RequireSaveChanges();
        }
    }
}
