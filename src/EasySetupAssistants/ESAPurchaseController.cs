/*
 * Drives the purchases step of a setup assistant. After the preferences record loads, it reads the
 * assistant's container from the context and fills in supplier defaults, the supplier list,
 * historical purchases with their receipt total, and the linked-account settings. On save,
 * SaveChanges copies company and user preferences, company settings and edited linked accounts
 * into the container, and local validation results are collected; a successful process then clears
 * cached supplier, payment and related sets. Suppliers and purchases are deleted with a
 * confirm-on-warnings pattern, using services created once per controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Helpers;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.CollectionsAndIEnumerables;

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESAPurchaseController : ESACustomiseController
    {
        /// <summary>
        /// Source of edited linked-account rows for SaveChanges; when null, the container's account
        /// list is left untouched.
        /// </summary>
        public List<IUIObject> LinkAccountList
        {
            get;
            set;
        }

        public decimal DefaultCreditLimitSupplier
        {
            get;
            set;
        }

        public int? DefaultSupplierAccountRecordId
        {
            get;
            set;
        }

        public int? DefaultSupplierPaymentMethodRecordId
        {
            get;
            set;
        }

        public int DefaultSupplierFreightTaxCodeId
        {
            get;
            set;
        }

        public int DefaultSupplierTaxStatusTaxCodeId
        {
            get;
            set;
        }
        
        /// <summary>
        /// Sum of BalanceDue over historical purchases of type Receipt, recomputed each time the
        /// container is read.
        /// </summary>
        public decimal TotalPurchasesBalance
        {
            get;
            set;
        }
        /// <summary>
        /// Copied straight from the container's supplier linked-account balance.
        /// </summary>
        public decimal LinkedAccountBalance
        {
            get;
            set;
        }

        public IEnumerable<UIPurchaseRegister> SupplierHistoricalPurchases
        {
            get;
            set;
        }

        public IEnumerable<UICardSummary> SupplierModelList
        {
            get;
            set;
        }

        public UIDefaultAccountsFlat PurchaseLinkedAccount
        {
            get;
            set;
        }

        public UIDefaultAccountList PurchaseLinkedAccountModelList
        {
            get;
            set;
        }

        public short SelectedLayout
        {
            get;
            set;
        }

        /// <summary>
        /// Hides the base Context with a cast; if the base context is not an ESAPurchaseContext,
        /// reading this throws InvalidCastException.
        /// </summary>
        public new ESAPurchaseContext Context
        {
            get { return (ESAPurchaseContext)base.Context; }
        }


        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Preferences, settings and account changes are copied into the container first, then
            // any local validation results on DataRecord are appended to the shared results list;
            // a DataRecord without IUIValidatableLocal adds none.
            SaveChanges(container);
            var validationResults = DataRecord as IUIValidatableLocal;
            if (validationResults != null)
                results.AddRange(validationResults.ValidationResultsLocal());
        }

        protected override IServiceBase ObjectService
        {
            get { return Context.CreateService<IDefaultAccountSettingsService>(); }
        }

        protected override void OnAfterDataRecordLoaded(UIPreferences dataRecord)
        {
            // The assistant fields are filled before the base handler runs, so they are already
            // set when it executes.
            GetEsaContainerObject();
            base.OnAfterDataRecordLoaded(dataRecord);
        }

        private void GetEsaContainerObject()
        {
            var EsaObject = Context.GetEsaContainerObject();
            // With no container, every property keeps its previous value.
            if (EsaObject == null)
                return;

            SelectedLayout = CompanySettings.DefaultPurchaseLayout;
            DefaultSupplierPaymentMethodRecordId = CompanySettings.DefaultSupplierPaymentMethodRecordId;
            // The supplier account id is read only from the UICompanySettings type; other settings
            // objects leave DefaultSupplierAccountRecordId unchanged.
            var companySettings = CompanySettings as UICompanySettings;
            if(companySettings != null)
            {
                DefaultSupplierAccountRecordId = companySettings.DefaultSupplierAccountRecordId;
            }
            DefaultSupplierFreightTaxCodeId = CompanyPreferences.DefaultSupplierFreightTaxCodeId;
            DefaultSupplierTaxStatusTaxCodeId = CompanyPreferences.DefaultSupplierTaxStatusTaxCodeId;
            DefaultCreditLimitSupplier = CompanyPreferences.DefaultCreditLimitSupplier;
            SupplierModelList = ConstructUIModelList<ICardSummary, UIObjectList<UICardSummary, ICardSummary>, UICardSummary>(EsaObject.Suppliers);
            SupplierHistoricalPurchases = ConstructUIModelList<IPurchaseRegisterSummary, UIObjectList<UIPurchaseRegister, IPurchaseRegisterSummary>, UIPurchaseRegister>(EsaObject.PurchaseRegisterSummary);
            // Only Receipt entries count: receipts owing 120 and 30 plus an entry of another type
            // owing 50 give a total of 150.
            TotalPurchasesBalance = SupplierHistoricalPurchases.Where(x => x.Type == PurchaseRegisterType.Receipt)
                                                                .Sum(x => x.BalanceDue);
            LinkedAccountBalance = EsaObject.SupplierLinkedAccountBalance;
               
            var uiDefaultAccountList = ConstructUIModelList<IDefaultAccountSetting, UIDefaultAccountList, UIDefaultAccount>(EsaObject.DefaultAccountSettingList);
            // The list is given the context before it is stored and flattened into
            // PurchaseLinkedAccount below.
            uiDefaultAccountList.SetContext(Context);
            PurchaseLinkedAccountModelList = uiDefaultAccountList;
            
            PurchaseLinkedAccount = ConstructUIModel<UIDefaultAccountList, UIDefaultAccountsFlat>(uiDefaultAccountList);
            SetupUIModel(PurchaseLinkedAccount);
            
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // Runs after the base success handling; dropping these cached sets means later lookups
            // of suppliers, payment methods, time billing and customer payments are not served
            // from a cache filled before the save.
            Context.ClearCache(SetType.Supplier);
            Context.ClearCache(SetType.PaymentMethod);
            Context.ClearCache(SetType.TimeBilled);
            Context.ClearCache(SetType.CustomerPayment);
        }

        public void UpdateNewCompanyPreferencesBusinessObject()
        {
            //Update the context CompanyPreferences also with the latest values from DataRecord
            //instead of updating the whole object as, DataRecord contains only few properties of companyPreferences which are applicable to the setup assistant
            var uiRecordCompanyPreferences = DataRecord.CompanyPreferences as UICompanyPreferences;
            // Returns quietly when either the record's or the context's preferences are not
            // UICompanyPreferences; otherwise the record's facade is given the context's business
            // object through InjectBusinessObject.
            if (uiRecordCompanyPreferences == null) return;

            var contextCompanyPreferences = Context.CompanyPreferences as UICompanyPreferences; 
            if (contextCompanyPreferences == null) return;

            uiRecordCompanyPreferences.InjectBusinessObject(contextCompanyPreferences.BusinessObject);
        }

        private void SaveChanges(IObjectContainer container)
        {
            // Each early return stops copying at that point: a container that is not
            // IESASalesContainer gets nothing, and missing UI user preferences leave company
            // preferences copied but settings and accounts not.
            var esaContainer = container as IESASalesContainer;
            if (esaContainer == null)
                return;

            var uiCompanyPreferences = DataRecord.CompanyPreferences as UICompanyPreferences;
            if (uiCompanyPreferences == null)
                return;

            esaContainer.CompanyPreferences = uiCompanyPreferences.BusinessObject;
            var uiUserPreferences = UserPreferences as UIUserPreferences;
            if (uiUserPreferences == null)
                return;

            esaContainer.UserPreferences = uiUserPreferences.BusinessObject;
            // We need to replace 0s with nulls to get the correct AccountName
            // This can't be in PreSaveLogic because we need to save these properties 
            // in case the SA is closed and reopened
            if (CompanySettings.BusinessObject.DefaultCustomerPaymentMethodRecordId == 0)
                CompanySettings.BusinessObject.DefaultCustomerPaymentMethodRecordId = null;

            if (CompanySettings.BusinessObject.DefaultSupplierPaymentMethodRecordId == 0)
                CompanySettings.BusinessObject.DefaultSupplierPaymentMethodRecordId = null;

            esaContainer.CompanySettings = CompanySettings.BusinessObject;
	
			//Save the Link default account settings
            if (LinkAccountList == null) return;

            // A fresh list replaces whatever the container held, and only dirty UIDefaultAccount
            // rows with an AccountId are added: of three dirty rows where one has no account, two
            // are saved.
            esaContainer.DefaultAccountSettingList = new List<IDefaultAccountSetting>();
            foreach (var accountSetting in LinkAccountList.OfType<UIDefaultAccount>().Where(x => x.Dirty))
            {
                if (accountSetting.BusinessObject.AccountId != null)
                    esaContainer.DefaultAccountSettingList.Add(accountSetting.BusinessObject);
            }

        }

        public void RefreshContainer()
        {
            // ResetContainer runs before the reload so that GetEsaContainerObject reads the
            // container as it stands after the reset.
            Context.ResetContainer();
            GetEsaContainerObject();
        }

        private IIntPurchaseEventService _purchaseEventService;
        private IIntPurchaseEventService GetPurchaseEventService()
        {
            // Created on first use and reused for the rest of this controller's life; the card
            // service below works the same way.
            return _purchaseEventService ?? (_purchaseEventService = Context.CreateService<IIntPurchaseEventService>());
        }

        private ICardService _cardService;
        private ICardService GetCardService()
        {
            return _cardService ?? (_cardService = Context.CreateService<ICardService>());
        }
        public void DeleteSelectedSupplier(IUIObject objectToDelete)
        {
            // Only UICardSummary objects are deleted; anything else is ignored without error.
            var card = objectToDelete as UICardSummary;
            if (card != null)
            {
                try
                {
                        IEnumerable<IValidationResult> validationResults;
                        // A true result ends the method; a false one hands its validation results
                        // to the delete-warnings listeners, and the second, confirmed delete runs
                        // only if they set Proceed.
                        if (!GetCardService().DeleteItem(card.Id, out validationResults))//first try with no confirmation
                        {
                            //let's deal with warnings
                            var warningsConfirmationEventArgs = new WarningsConfirmationEventArgs(validationResults);
                            OnDeleteWarningsRaised(warningsConfirmationEventArgs);

                            if (warningsConfirmationEventArgs.Proceed)
                            {
                                GetCardService().DeleteItem(card.Id);//all good, no exception and no need to process the return value?
                            }
                            else
                            {
                                // Only HuxleyValidationException is caught below, so this
                                // cancellation reaches the caller as it is.
                                throw new HuxleyUIException(UIExceptionCode.DeletionCancelled);
                            }
                        }
                }
                catch (VALNEVIK.Huxley.API.HuxleyValidationException exception)
                {
                    // A validation result with code 4438 is reported as CannotDeleteParentRecord
                    // instead of being passed through ProcessValidationException.
                    if (exception.ValidationResults.Any(x => (int)x.Code == 4438))
                    {
                        throw new HuxleyUIException(UIExceptionCode.CannotDeleteParentRecord);
                    }

                    var forceContinue = false;
                    // forceContinue is discarded; every other validation failure becomes a
                    // HuxleyUIValidationException.
                    throw new HuxleyUIValidationException(ProcessValidationException(exception, out forceContinue));
                }
            }
        }

        public void DeleteSelectedPurchase(IUIObject objectToDelete)
        {
            // Same flow as supplier deletion, through the purchase event service and without the
            // 4438 mapping; objects that are not UIPurchaseRegister are ignored.
            var purchase = objectToDelete as UIPurchaseRegister;
            if (purchase != null)
            {
                try
                {
                        IEnumerable<IValidationResult> validationResults;
                        if (!GetPurchaseEventService().DeleteItem(purchase.Id, out validationResults))//first try with no confirmation
                        {
                            //let's deal with warnings
                            var warningsConfirmationEventArgs = new WarningsConfirmationEventArgs(validationResults);
                            OnDeleteWarningsRaised(warningsConfirmationEventArgs);
                            if (warningsConfirmationEventArgs.Proceed)
                            {
                                GetPurchaseEventService().DeleteItem(purchase.Id);//all good, no exception and no need to process the return value?
                            }
                            else
                            {
                                throw new HuxleyUIException(UIExceptionCode.DeletionCancelled);
                            }
                        }
                }
                catch (VALNEVIK.Huxley.API.HuxleyValidationException exception)
                {
                    var forceContinue = false;
                    throw new HuxleyUIValidationException(ProcessValidationException(exception, out forceContinue));
                }
            }
        }
    }
}
