/*
 * Exposes the Receive Money form's derived state: values kept in the session store (tax inclusive,
 * receipt status, account, undeposited funds option, currency), switches read from company
 * preferences, and flags read from the record's container object. IsCalledFrom inspects the
 * controller's entry parameters once and caches which form opened it; CloseOnRecord, UpdateMemo
 * and the save logic read that cached result. Template support resolves a schedule's action id to
 * a create-from-template action, then to its template, then to a new cash receipt event. The card
 * helpers copy a customer's income account onto the record, and the exchange-rate and event-number
 * helpers fill values that new or loaded records need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public partial class ReceiveMoneyController
    {
        /// <summary>
        /// Session-backed tax-inclusive choice for this form. The getter falls back to true when no
        /// value has been stored, so a first receipt in a session starts tax inclusive.
        /// </summary>
        public bool LastUsedTaxInclusive
        {
            get
            {
                return EventTaxInclusiveSessionHelper.GetStoredTaxInclusiveValue(SessionStore, StoreKeys.ReceiveMoneyTaxInclusive, TaxInclusiveFormType.ReceiveMoney, true);
            }
            set
            {
                EventTaxInclusiveSessionHelper.SetStoredTaxInclusiveValue(
                    SessionStore, StoreKeys.ReceiveMoneyTaxInclusive,
                    TaxInclusiveFormType.ReceiveMoney, value);
            }
        }

        /// <summary>
        /// Receipt status remembered across receipts in the session. It reads as the enum's default
        /// value until one is stored, and it is written after each successful save.
        /// </summary>
        public UIDocumentAction LastUsedReceiptStatus
        {
            get
            {
                return SessionStore.Get<UIDocumentAction>(StoreKeys.ReceiveMoneyReceiptStatus, default(UIDocumentAction));
            }
            set
            {
                SessionStore.SetObject(StoreKeys.ReceiveMoneyReceiptStatus, value);
            }
        }

        /// <summary>
        /// Set during controller initialisation when the form is opened for a scheduled transaction
        /// or for template editing. It also stops the save from resetting the form for another
        /// entry.
        /// </summary>
        public bool MustExitOnSave { get; private set; }

        /// <summary>
        /// True when the form was opened from a bank statement or a transaction-matching screen, or
        /// with a receive-money helper object as its first parameter. In each of these cases the
        /// save does not reset the form for a new entry.
        /// </summary>
        public bool CloseOnRecord
        {
            get
            {
                if (IsCalledFrom(CallingForm.GetStatement) || IsCalledFrom(CallingForm.MatchTransactions))
                {
                    return true;
                }

                // Only the declared type of parameter 0 is compared here, not the value it holds.
                if (this.EntInfo.GetParameterType(0) == typeof(UIReceiveMoneyHelperObject))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns false when no record is loaded. Otherwise it reads the container's flag, and a
        /// null flag counts as false.
        /// </summary>
        public bool IsJournalTransactionWithReconciledLine
        {
            get
            {
                if (DataRecord != null)
                {
                    return this.Context.GetContainerObject().IsJournalTransactionWithReconciledLine.GetValueOrDefault();
                }

                return false;
            }
        }

        /// <summary>
        /// Same pattern as the reconciled-line check: no record gives false, and a null container
        /// flag gives false.
        /// </summary>
        public bool IsApprovedMatchTransaction
        {
            get
            {
                if (DataRecord != null)
                {
                    return this.Context.GetContainerObject().IsApprovedMatchTransaction.GetValueOrDefault();
                }

                return false;
            }
        }

        /// <summary>
        /// Caches the result of the parameter inspection. The enum's zero value marks "not yet
        /// computed".
        /// </summary>
        private CallingForm _isCalledFrom;
        /// <summary>
        /// On the first call this works out which form opened the controller and caches it; later
        /// calls only compare against the cache. A feed statement line followed by an account gives
        /// MatchTransactions. A plain statement line followed by an account gives GetStatement.
        /// Anything else, including fewer than two parameters, stays Unknown.
        /// </summary>
        public bool IsCalledFrom(CallingForm formToCheck)
        {
            if (_isCalledFrom == 0)
            {
                _isCalledFrom = CallingForm.Unknown;

                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() >= 2)
                    {
                        // The feed line test has to come first so it takes priority over the plain
                        // statement line branch.
                        if (EntInfo.Parameters[0] is UIBankFeedStatementLine && EntInfo.Parameters[1] is UIAccount)
                        {
                            _isCalledFrom = CallingForm.MatchTransactions;
                        } 
                        else if (EntInfo.Parameters[0] is UIBankStatementLine)
                        {
                            if (EntInfo.Parameters[1] is UIAccount)
                            {
                                _isCalledFrom = CallingForm.GetStatement;
                            }
                        }
                    }
                } 
            }
            
            return _isCalledFrom == formToCheck;
        }

        //used to identify delete action in the view
        public bool CanDelete
        {
            get
            {

                // Deletion is offered only in Delete mode, outside reversal mode, and when the
                // service reports the business object as financially editable.
                return (EntInfo.Mode == EditMode.Delete && 
                        (!InReversalMode && 
                         ObjectService.IsFinanciallyEditable(DataRecord.BusinessObject)));
            }
        }

        /// <summary>
        /// Template editing is never locked. When preferences are loaded, transactions are locked
        /// if the company disallows changes or the record is not financially editable. With no
        /// preferences loaded the result is false.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get
            {
                if (IsInEditTemplateMode)
                {
                    return false;
                }

                if (CompanyPreferences != null)
                {
                    // The container's precomputed editability flag is preferred. The service call
                    // below is used only when the container left that flag null.
                    bool? isFinanciallyEditable = Context.GetContainerObject().IsFinanciallyEditable;

                    if (isFinanciallyEditable != null)
                    {
                        return !CompanyPreferences.ChangeableTransactions || !isFinanciallyEditable.Value;
                    }

                    return !CompanyPreferences.ChangeableTransactions || !ObjectService.IsFinanciallyEditable(DataRecord.BusinessObject);
                }
                return false;
            }
        }

        public bool WarnTransNoJobAssigned
        {
            get
            {
                return CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned;
            }
        }

        public bool GroupMoneyWithUndepositedFunds
        {
            get
            {
                return CompanyPreferences != null && CompanyPreferences.GroupUndepositedFunds;
            }
        }

        public bool UseCategoryTracking
        {
            get
            {
                return CompanyPreferences != null && CompanyPreferences.TrackCategories;
            }
        }

        public bool ShowCurrency
        {
            get
            {
                return CompanyPreferences != null && CompanyPreferences.UseMultiCurrency2;
            }
        }

        public bool RequiredCategory
        {
            get
            {
                return CompanyPreferences != null && CompanyPreferences.RequireCategory ==
                                                         PreferencesUseCategoryTrackingAction.TransFinal;
            }
        }

        public bool IsPeriod13Allowed
        {
            get
            {
                // A 13-period accounting year is detected by the period count. For example, a
                // value of 12 gives false.
                return Context.AccountingProperties.NumberPeriods == 13;
            }
        }

        /// <summary>
        /// True only when period locking is on and the lock date falls after the occurrence date.
        /// For example, a lock date of 30 June and an occurrence on 15 June gives CompareTo &gt; 0,
        /// so the result is true. A missing lock date yields a null comparison, which evaluates as
        /// false.
        /// </summary>
        public bool IsDateOccurredInLockPeriod
        {
            get
            {
                bool retVal = false;

                if (CompanyPreferences != null && DataRecord != null && CompanyPreferences.LockPeriods)
                {
                    retVal = CompanyPreferences.LockDate?.Date.CompareTo(DataRecord.DateOccurred) > 0;
                }

                return retVal;
            }
        }

        public int? DefaultElectronicAccountId
        {
            get
            {
                // Takes the first default-account setting of the Electronic type. If none exists,
                // the result is null.
                var defaultAccount = Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.Electronic);
                return defaultAccount?.AccountId ?? null;
            }
        }

        /// <summary>
        /// Lazily built and cached undeposited funds account. Cleanup detaches its context when the
        /// controller is torn down.
        /// </summary>
        private UIAccount _defaultUndepositedFunds;

        public UIAccount DefaultUndepositedFundsAccount
        {
            get
            {
                // This runs only until an account has been built. If no setting or account is
                // found, null is returned and the lookup is repeated on the next read.
                if (_defaultUndepositedFunds == null)
                {
                    var defaultAccount = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.UndepositedFunds);

                    if (defaultAccount == null || defaultAccount.AccountId == null)
                        return null;

                    IAccount account;
                    // The context's reference cache is tried first. The account service is queried
                    // only when the cache does not hold the id.
                    if (!Context.TryGetReferenceObject(defaultAccount.AccountId.Value, out account))
                    {
                        account = Context.CreateService<IAccountService>(false).GetItemById(defaultAccount.AccountId.Value);
                    }

                    if (account != null)
                    {
                        _defaultUndepositedFunds = new UIAccount(account);
                        SetupUIModel(_defaultUndepositedFunds);
                    }
                }

                return _defaultUndepositedFunds;
            }
        }

        /// <summary>
        /// On first read in a session, this seeds the stored value from the company's
        /// GroupUndepositedFunds preference and saves it, so later reads return that stored choice.
        /// </summary>
        public bool LastUsedUndepositedFundsOption
        {
            get
            {
                var retVal = SessionStore.GetBoolean(StoreKeys.ReceiveMoneyUseUndepositedFundsGroup);

                if (retVal == null)
                {
                    retVal = CompanyPreferences.GroupUndepositedFunds;
                    SessionStore.SetBoolean(StoreKeys.ReceiveMoneyUseUndepositedFundsGroup, retVal.Value);
                }

                return retVal.Value;
            }

            set
            {
                SessionStore.SetBoolean(StoreKeys.ReceiveMoneyUseUndepositedFundsGroup, value);
            }
        }

        /// <summary>
        /// A null value removes the key from the session instead of storing one, so the getter then
        /// returns null again.
        /// </summary>
        public int? LastUsedAccountId
        {
            get
            {
                return Context.SessionStore.GetInt(StoreKeys.ReceivePaymentAccount);
            }
            set
            {
                if (value != null)
                {
                    Context.SessionStore.SetInt(StoreKeys.ReceivePaymentAccount, value.Value);
                }
                else
                {
                    Context.SessionStore.ClearKey(StoreKeys.ReceivePaymentAccount);
                }
            }
        }
        
        public bool IsInRecurringMode { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public IScheduleList EditTemplateSource { get; private set; }
        

        private bool _updateTemplateOnSave;

        /// <summary>
        /// A fresh service is created through the context on every access.
        /// </summary>
        private ICashReceiptEventTemplateService CashReceiptEventTemplateService
        {
            get { return Context.CreateService<ICashReceiptEventTemplateService>(false); }
        }

        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return this.DataRecord.FirstValidationResults();
        }

        /// <summary>
        /// Builds a template from the current event's business object and validates it with the
        /// template service. The live record itself is not validated here.
        /// </summary>
        public IEnumerable<IValidationResult> GetTemplateValidationResults()
        {
            var cashReceiptTemplate = CashReceiptEventTemplateService.CreateTemplateFromEvent(DataRecord.BusinessObject);
            var results = CashReceiptEventTemplateService.Validate(cashReceiptTemplate);

            return results;
        }

        /// <summary>
        /// Resolves the schedule's action id to its template and asks the template service for a
        /// new event built from it.
        /// </summary>
        public ICashReceiptEvent CreateCashReceiptEventFromScheduleList(IScheduleList scheduleList)
        {
            var template = GetTemplateByActionId(scheduleList.ActionId);
            var item = CashReceiptEventTemplateService.CreateEventFromTemplate(template);
            return item;
        }

        /// <summary>
        /// Both lookups go through the same null check. A missing action or a missing template
        /// raises DataNotFoundError, so a caller never receives null.
        /// </summary>
        private ICashReceiptEventTemplate GetTemplateByActionId(int actionId)
        {
            Action<IAggregateRoot> check = (o => { if (o == null) throw new HuxleyUIException(UIExceptionCode.DataNotFoundError);});
            var createFromTemplateAction = Context.CreateService<ICreateFromTemplateActionService>(false).GetItemById(actionId);
            check(createFromTemplateAction);
            var template = CashReceiptEventTemplateService.GetItemById(createFromTemplateAction.TemplateId);
            check(template);
            return template;
        }


        /// <summary>
        /// The memo is left untouched when there is no record or card, or when the form was opened
        /// from transaction matching. In that last case the memo was seeded from the feed line.
        /// </summary>
        public void UpdateMemo()
        {
            if (DataRecord == null || DataRecord.Card == null || IsCalledFrom(CallingForm.MatchTransactions))
            {
                return;
            }

            // For individuals the memo joins Name2 and Name and trims the result, so "Jane" and
            // "Smith" give "Jane Smith", and an empty Name2 gives "Smith". Other cards use the
            // card name.
            DataRecord.Memo = DataRecord.Card.IsIndividual
                                  ? string.Format("{0} {1}", DataRecord.Card.Name2, DataRecord.Card.Name).Trim()
                                  : DataRecord.Card.CardName;

            // A non-empty memo stored on the supplier's buying details or the customer's selling
            // details replaces the name-based memo.
            if (DataRecord.Card.Type == CardType.Supplier)
            {
                var card = DataRecord.CardEntity.BusinessObject as ISupplier;

                if (card != null && !string.IsNullOrEmpty(card.BuyingDetails.Memo))
                {
                    DataRecord.Memo = card.BuyingDetails.Memo;
                }
            }
            else if(DataRecord.Card.Type == CardType.Customer)
            {
                var card = DataRecord.CardEntity.BusinessObject as ICustomer;

                if (card != null && !string.IsNullOrEmpty(card.SellingDetails.Memo))
                {
                    DataRecord.Memo = card.SellingDetails.Memo;
                }
            }
        }

        /// <summary>
        /// Caches the event number shown to the user. Loading, reversal and record creation
        /// overwrite this field directly.
        /// </summary>
        private string _lastEventIdRead;
        /// <summary>
        /// Returns the cached number if there is one. Otherwise it takes the container's
        /// NextEventId, or asks the service when the container or that value is missing, and caches
        /// the result.
        /// </summary>
        public string EventIdRead
        {
            get
            {
                if (_lastEventIdRead != null)
                {
                    return _lastEventIdRead;
                }

                IReceiveMoneyContainer container = Context.GetContainerObject();
                if (container != null && container.NextEventId != null)
                {
                    _lastEventIdRead = container.NextEventId;
                }
                else 
                {
                    _lastEventIdRead = ObjectService.GetNextEventId();
                }

                return _lastEventIdRead;
            }
        }

        public void SetLastUsedPaymentMethod()
        {
            if (IsDataRecordLoaded)
            {
                LastUsedPaymentMethod = DataRecord.PaymentMethod;
            }
        }

        /// <summary>
        /// Returns a customer card's income account as a UI account. It returns null for a missing
        /// card, for non-customer cards, and for a customer without an income account.
        /// </summary>
        public UIAccount GetDefaultAccountFromCard()
        {
            var card = DataRecord.CardEntity;
            if (card == null)
            {
                return null;
            }

            ICard bo = card.BusinessObject;

            // The cast to ICustomer runs only after the Customer type check has passed, because of
            // short-circuit evaluation.
            if (card.Type == CardType.Customer && ((ICustomer)bo).SellingDetails != null)
            {
                var customerUI = ConstructUIModel<ICustomer, UICustomer>(bo as ICustomer);
                this.SetupUIModel(customerUI);

                if (customerUI.SellingDetails.IncomeAccount != null)
                {
                    return customerUI.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount;
                }
            }

            return null;
        }

        /// <summary>
        /// Puts the customer's income account on every existing line. Lines are left unchanged when
        /// the card is not a customer or has no income account.
        /// </summary>
        public void SetDefaultAccountOnCardChanged()
        {
            var card = DataRecord.CardEntity;

            if (card != null)
            {
                ICard bo = card.BusinessObject;

                if (card.Type == CardType.Customer && ((ICustomer)bo).SellingDetails != null)
                {
                    var customerUI = ConstructUIModel<ICustomer, UICustomer>(bo as ICustomer);
                    this.SetupUIModel(customerUI);

                    if (customerUI.SellingDetails.IncomeAccount != null)
                    {
                        foreach (var line in DataRecord.Lines)
                        {
                            line.Account = customerUI.SellingDetails.IncomeAccount.GetUIEntityFromLookup() as UIAccount;
                        }
                    }
                }
            }
        }

        private void InitializeDateOccurred(UICashReceiptEvent dataRecord)
        {
            dataRecord.DateOccurred = LastUsedDateOccurred;
        }

        /// <summary>
        /// Edit-template mode maps to EditTemplate. Every other mode maps to None.
        /// </summary>
        public PaymentDetailsActionParameter GetPaymentDetailsActionParameter()
        {
            if (IsInEditTemplateMode)
            {
                return PaymentDetailsActionParameter.EditTemplate; // Edit Template
            }

            return PaymentDetailsActionParameter.None;
        }
        // Sets the exchange rate to the currency's manual rate so that it matches the foreign currency id.
        private void SetCurrencyExchangeRateIfRequired(ICashReceiptEvent cashReceiptEvent)
        {
            // Receipts with no foreign currency keep their existing exchange rate.
            if (!cashReceiptEvent.ForeignCurrencyId.HasValue)
            {
                return;
            }

            Presentation.API.PresentationEntities.ICurrencyLookup lookup;

            // Uses the currency lookup's manual exchange rate when the lookup is found, and falls
            // back to 1.0 otherwise.
            cashReceiptEvent.CurrencyExchangeRate = Context.TryGetLookupObject(cashReceiptEvent.ForeignCurrencyId.Value, out lookup) ? lookup.ManualExchangeRate : 1.0M;
        }

        /// <summary>
        /// Currency remembered from the last save and reapplied to the next new record. Setting it
        /// to null removes the key.
        /// </summary>
        public UICurrencyInfo LastUsedCurrencyInfo
        {
            get
            {
                return SessionStore.Get<UICurrencyInfo>(StoreKeys.ReceiveMoneyForeignCurrency);
            }
            set
            {
                if (value == null)
                {
                    SessionStore.ClearKey(StoreKeys.ReceiveMoneyForeignCurrency);
                    return;
                }

                SessionStore.SetObject(StoreKeys.ReceiveMoneyForeignCurrency, value);
            }
        }
    }
}
