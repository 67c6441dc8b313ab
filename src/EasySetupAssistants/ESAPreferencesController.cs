/*
 * Backs the sales step of an easy setup assistant. Loading reads customers, historical sales,
 * default linked accounts and balances from the context's setup container, along with customer
 * defaults taken from company settings and preferences. Saving runs the other way, writing company
 * preferences, user preferences, company settings and changed linked accounts into the container
 * that the base class processes, then clearing the postal address and phone caches once processing
 * succeeds. RefreshContainer resets the container and reloads the same properties. Customers and
 * historical sales are deleted one at a time through lazily created services, with a confirmation
 * round when the first delete attempt returns warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.DataObject;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Interface;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Setup;
using VALNEVIK.Huxley.UI.Model.Controls.Grid;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Items;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Model.Layout.LayoutRules;
using VALNEVIK.Huxley.UI.Model.Selection;
using VALNEVIK.Huxley.Business;
using VALNEVIK.Huxley.Presentation.WCF.Services.Base;
using VALNEVIK.Huxley.Presentation.WCF.Services;
using VALNEVIK.Huxley.API.Monetary;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Employees;
using VALNEVIK.Huxley.UI.Model.Facades.Accounting;

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESAPreferencesController : ESACustomiseController
    {
        #region Fields

        /// <summary>
        /// Created on first use by GetSaleService and GetCardService, then reused for the life of
        /// the controller.
        /// </summary>
        private IIntSaleEventService _saleService;
        private ICardService _cardService;

        #endregion Fields

        /// <summary>
        /// Source of the linked account rows that SaveChanges sends; while it is null, no linked
        /// account list is written into the container.
        /// </summary>
        public List<IUIObject> LinkAccountList { get; set; }

        public decimal DefaultCreditLimitCustomer { get; set; }
        public int? DefaultCustomerAccountRecordId { get; set; }
        public int? DefaultCustomerPaymentMethodRecordId { get; set; }
        public int DefaultCustomerFreightTaxCodeId { get; set; }
        public int DefaultCustomerTaxStatusTaxCodeId { get; set; }

        public IEnumerable<UISaleRegister> CustomerHistoricalSales { get; set; }
        public IEnumerable<UICardSummary> CustomerModelList { get; set; }
        public UIDefaultAccountsFlat SalesLinkedAccount { get; set; }
        public UIDefaultAccountList SalesLinkedAccountModelList { get; set; }

        public decimal LinkedAccountBalance { get; set; }
        public decimal TotalSalesBalance { get; set; }
        public short SelectedLayout { get; set; }

        public new ESASalesContext Context
        {
            // When the base context is not an ESASalesContext, each read builds a new wrapper, so
            // nothing set on the returned object carries over to the next access.
            get { return base.Context is ESASalesContext ? base.Context as ESASalesContext : new ESASalesContext(base.Context); }
        }

        protected override IServiceBase ObjectService
        {
            get { return Context.CreateService<IDefaultAccountSettingsService>(false); }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // The container is filled before the local validation results are appended to the
            // caller's list.
            SaveChanges(container);

            var validationResults = (DataRecord as IUIValidatableLocal);
            if (validationResults != null)
                results.AddRange(validationResults.ValidationResultsLocal());
                
        }

        protected override void OnAfterDataRecordLoaded(UIPreferences dataRecord)
        {
            // Loads the container-backed properties before the base handling runs, so they are
            // already set when it sees the record.
            GetEsaContainerObject();
            base.OnAfterDataRecordLoaded(dataRecord);
        }

        private void GetEsaContainerObject()
        {
            var esaContainer = Context.GetEsaContainerObject();

            // Without a container every property keeps its previous value, including the ones read
            // from company settings below.
            if (esaContainer == null)
                return;
           
            // CompanyPreferences
            SelectedLayout = CompanySettings.DefaultSaleLayout;

            DefaultCustomerPaymentMethodRecordId = CompanySettings.DefaultCustomerPaymentMethodRecordId;

            // The customer account id only exists on UICompanySettings; for other settings types
            // the property is left unchanged.
            var uiCompanySettings = CompanySettings as UICompanySettings;
            if (uiCompanySettings != null)
                DefaultCustomerAccountRecordId = uiCompanySettings.DefaultCustomerAccountRecordId;

            DefaultCustomerFreightTaxCodeId = CompanyPreferences.DefaultCustomerFreightTaxCodeId;
            DefaultCustomerTaxStatusTaxCodeId = CompanyPreferences.DefaultCustomerTaxStatusTaxCodeId;

            DefaultCreditLimitCustomer = CompanyPreferences.DefaultCreditLimitCustomer;

            CustomerModelList =
                ConstructUIModelList<ICardSummary, UIObjectList<UICardSummary, ICardSummary>, UICardSummary>(
                    esaContainer.Customers);

            CustomerHistoricalSales =
               ConstructUIModelList<ISaleRegisterSummary, UIObjectList<UISaleRegister, ISaleRegisterSummary>, UISaleRegister>
               (esaContainer.SalesRegisterSummary);

            SalesLinkedAccountModelList =
                ConstructUIModelList<IDefaultAccountSetting, UIDefaultAccountList, UIDefaultAccount>(
                    esaContainer.DefaultAccountSettingList);
            // The context is attached before the list is flattened into SalesLinkedAccount.
            SalesLinkedAccountModelList.SetContext(Context);

            SalesLinkedAccount =
                ConstructUIModel<UIDefaultAccountList, UIDefaultAccountsFlat>(SalesLinkedAccountModelList);

            SetupUIModel(SalesLinkedAccount);

            // Both balances come straight from the container and are not recalculated here.
            LinkedAccountBalance = esaContainer.CustomerLinkedAccountBalance;                                  
            TotalSalesBalance = esaContainer.CustomerTotalBalance;
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();  
          
            // Runs after the base success handling, so those address and phone sets are reloaded
            // on their next use.
            Context.ClearCache(SetType.PostalAddress);
            Context.ClearCache(SetType.Phone1);
            Context.ClearCache(SetType.Phone2);
            Context.ClearCache(SetType.Phone34);
        }

        public void Checking()
        {
            var test1 = DataRecord.CompanyPreferences as UICompanyPreferences;

            if (test1 == null)
                return;

            var test2 = Context.CompanyPreferences as UICompanyPreferences;
        }

        /// <summary>
        /// Puts the context preferences' business object into the record's company preferences;
        /// does nothing when either side is not a UICompanyPreferences.
        /// </summary>
        public void UpdateNewCompanyPreferencesBusinessObject()
        {
            var companyPrefToUpdate = DataRecord.CompanyPreferences as UICompanyPreferences;
            
            if(companyPrefToUpdate == null)
                return;

            var newCompanyPref = Context.CompanyPreferences as UICompanyPreferences;


            if (newCompanyPref == null)
                return;

            companyPrefToUpdate.InjectBusinessObject(newCompanyPref.BusinessObject);

        }


        /// <summary>
        /// Each early return skips everything after it: for example, when UserPreferences is not a
        /// UIUserPreferences, company preferences are written but company settings and linked
        /// accounts are not.
        /// </summary>
        private void SaveChanges(IObjectContainer container)
        {
            var esaContainer = container as IESASalesContainer;
            if (esaContainer == null)
                return;

            var companyPref = DataRecord.CompanyPreferences as UICompanyPreferences;
            if (companyPref == null)
                return;

            esaContainer.CompanyPreferences = companyPref.BusinessObject;

            var userPref = UserPreferences as UIUserPreferences;
            if (userPref == null)
                return;

            esaContainer.UserPreferences = userPref.BusinessObject;

            #region Clear Default To Use If No Value Selected

            // The null is what reaches the container below, so a payment method shown as no
            // selection is saved as no default.
            if (CompanySettings.BusinessObject.DefaultCustomerPaymentMethodRecordId == 0) //0 Because ComboBox PaymentMethodUseList Index -1 as No Value
                CompanySettings.BusinessObject.DefaultCustomerPaymentMethodRecordId = null;

            if (CompanySettings.BusinessObject.DefaultSupplierPaymentMethodRecordId == 0) //0 Because ComboBox PaymentMethodUseList Index -1 as No Value
                CompanySettings.BusinessObject.DefaultSupplierPaymentMethodRecordId = null;

            #endregion
            esaContainer.CompanySettings = CompanySettings.BusinessObject;

            if (LinkAccountList == null)
                return;

            // A fresh list replaces whatever the container held, so only the accounts changed in
            // this session are sent.
            esaContainer.DefaultAccountSettingList = new List<IDefaultAccountSetting>();

            // Only UIDefaultAccount entries marked dirty count; other IUIObject types in the list
            // are ignored.
            var newLinkedAccounts = LinkAccountList.OfType<UIDefaultAccount>().Where(x => x.Dirty);
           
            foreach (var setting in newLinkedAccounts)
            {
                // A dirty row with no account chosen is left out rather than sent with a null
                // AccountId.
                if (setting.BusinessObject.AccountId != null)              
                    esaContainer.DefaultAccountSettingList.Add(setting.BusinessObject);
            }

        }

        public void RefreshContainer()
        {
            // Resets the context's container first so the reload below reads it again instead of
            // the earlier one.
            Context.ResetContainer();
            GetEsaContainerObject();
        }

        protected override object SaveChangesPerformSave(object objectToSave)
        {
            // The cast throws InvalidCastException when objectToSave is not an
            // ICompanyPreferences; the same object is returned after the service call.
            var service = Context.CreateService(typeof(ICompanyPreferencesService), false) as ICompanyPreferencesService;
            service.SetPreferences((ICompanyPreferences)objectToSave);

            return objectToSave;
        }

        private IIntSaleEventService GetSaleService()
        {
            return _saleService ?? (_saleService = Context.CreateService<IIntSaleEventService>(false));
        }

        private ICardService GetCardService()
        {
            return _cardService ?? (_cardService = Context.CreateService<ICardService>(false));
        }

        /// <summary>
        /// Input that is not a UICardSummary is ignored without error.
        /// </summary>
        public void DeleteSelectedCustomer(IUIObject objectToDelete)
        {
            var historicalSaleToDelete = objectToDelete as UICardSummary;
            if (historicalSaleToDelete != null)
            {
                try
                {
                    // The overload with an out parameter returns false when it has warnings to
                    // confirm; the later call without it deletes after the user agrees.
                    if (!GetCardService().DeleteItem(historicalSaleToDelete.Id,
                            out IEnumerable<IValidationResult> validationResults))
                    {
                        // Call onDelete event that will raise the delete dialog and fill
                        // in the event args with whether to proceed or not
                        var eventArgs = new WarningsConfirmationEventArgs(validationResults);
                        OnDeleteWarningsRaised(eventArgs);

                        // If the deletion should proceed then call this deletion event again
                        // but this time with the override flag.
                        if (eventArgs.Proceed)
                            GetCardService().DeleteItem(historicalSaleToDelete.Id);
                        // otherwise cancel the deletion
                        else
                            throw new HuxleyUIException(UIExceptionCode.Service_DeleteOperation_Cancelled);
                    }
                }
                catch (HuxleyValidationException hve)
                {
                    // A validation result with code 4438 is reported as API_DoubleConsumeUIRer
                    // instead of the general validation exception.
                    var uiRer = hve.ValidationResults.Any(x => (int)x.Code == 4438);
                    if (uiRer)
                        throw new HuxleyUIException(UIExceptionCode.API_DoubleConsumeUIRer);

                    // Otherwise continue to throw normal errors
                    bool fromSave;
                    // The fromSave flag is not used here; the processed results are rethrown as a
                    // UI validation exception.
                    throw new HuxleyUIValidationException(ProcessValidationException(hve, out fromSave));
                }
            }
        }

        /// <summary>
        /// Same confirm-then-delete flow as DeleteSelectedCustomer, for UISaleRegister rows,
        /// without the special handling of code 4438.
        /// </summary>
        public void DeleteSelectedSales(IUIObject objectToDelete)
        {
            var historicalSaleToDelete = objectToDelete as UISaleRegister;
            if (historicalSaleToDelete != null)
            {
                try
                {
                    if (!GetSaleService().DeleteItem(historicalSaleToDelete.Id,
                            out IEnumerable<IValidationResult> validationResults))
                    {
                        // Call onDelete event that will raise the delete dialog and fill
                        // in the event args with whether to proceed or not
                        var eventArgs = new WarningsConfirmationEventArgs(validationResults);
                        OnDeleteWarningsRaised(eventArgs);

                        // If the deletion should proceed then call this deletion event again
                        // but this time with the override flag.
                        if (eventArgs.Proceed)
                            GetSaleService().DeleteItem(historicalSaleToDelete.Id);
                        // otherwise cancel the deletion
                        else
                            throw new HuxleyUIException(UIExceptionCode.Service_DeleteOperation_Cancelled);
                    }
                }
                catch (HuxleyValidationException hve)
                {
                    // Only HuxleyValidationException is converted; any other exception passes
                    // through unchanged.
                    bool fromSave;
                    throw new HuxleyUIValidationException(ProcessValidationException(hve, out fromSave));
                }
            }
        }
    }

}
