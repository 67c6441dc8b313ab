/*
 * Drives the payroll easy-setup screen. GetDataObject pulls an IESAPayrollContainer from the
 * ESAPayrollContext, caches its status flags and tax-table date in fields, and rebuilds the
 * company-preference, employee and default-account UI models before returning the payroll
 * settings. The public status queries call GetDataObject first, so each call also replaces those
 * UI models. Saving goes through the base container processing: SetContainerWithObjectsToProcess
 * copies the edited preferences, settings and assigned default accounts into the container, and
 * OnProcessContainerSuccess then clears the related context caches. Deletions and link-account
 * updates call per-category services that are requested from the context on each property access.
 */
namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Huxley.UI.Framework.CrossCutting;

    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.LLBL;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Enums.Payroll;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.API.Services.Core.PerformanceImprovement;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.API.Services.PayrollAU;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.Upgrade.LiveServices.Interfaces.Payroll.TaxTable;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Facades.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Cards;
    using VALNEVIK.Huxley.UI.Model.Facades.Common;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
    using VALNEVIK.Huxley.UI.Model.Facades.Setup;
    using VALNEVIK.Huxley.Utilities.Performance;

    public class ESAPayrollsController : BaseControllerRootEntity<IIntPayrollSettingsService, IPayrollSettings, UIPayrollSettings>
    {
        #region Fields
        /// <summary>
        /// Set only by GetDataObject from the container; IsPayrollLoaded reloads before reading it,
        /// so the value is never older than that call.
        /// </summary>
        private bool _isPayrollLoaded;

        private bool _hasPayrollSetting;

        /// <summary>
        /// Null when the container carries no revision date; refreshed by every GetDataObject call.
        /// </summary>
        private DateTime? _taxTableRevisionDate;

        public EventHandler OnTaxTableChange;
        #endregion

        #region Constructors and Destructors

        public ESAPayrollsController()
        {
            this.LoadDataOnBackgroundWorker = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Context with a hard cast, so it throws InvalidCastException if the
        /// controller is given any other context type.
        /// </summary>
        public new ESAPayrollContext Context
        {
            get
            {
                return (ESAPayrollContext)base.Context;
            }
        }

        /// <summary>
        /// Each access calls CreateService again and nothing is kept in this class, so callers such
        /// as SaveLinkAccount may get a service per call.
        /// </summary>
        private IDefaultAccountSettingsService DefaultAccountSettingsService
        {
            get
            {
                return this.Context.CreateService<IDefaultAccountSettingsService>(false);
            }
        }

        private IWagesPayrollCategoryService WagesPayrollCategoryService
        {
            get
            {
                return this.Context.CreateService<IWagesPayrollCategoryService>(false);
            }
        }

        private IExpensePayrollCategoryService ExpensePayrollCategoryService
        {
            get
            {
                return this.Context.CreateService<IExpensePayrollCategoryService>(false);
            }
        }

        private IEntitlementPayrollCategoryService EntitlementPayrollCategoryService
        {
            get
            {
                return this.Context.CreateService<IEntitlementPayrollCategoryService>(false);
            }
        }

        private IDeductionPayrollCategoryService DeductionPayrollCategoryService
        {
            get
            {
                return this.Context.CreateService<IDeductionPayrollCategoryService>(false);
            }
        }

        private ISuperannuationExpensePayrollCategoryService SuperannuationExpenseService
        {
            get
            {
                return this.Context.CreateService<ISuperannuationExpensePayrollCategoryService>(false);
            }
        }

        private ISuperannuationDeductionAfterTaxPayrollCategoryService SuperannuationDeductionAfterTaxService
        {
            get
            {
                return this.Context.CreateService<ISuperannuationDeductionAfterTaxPayrollCategoryService>(false);
            }
        }

        private ISuperannuationDeductionBeforeTaxPayrollCategoryService SuperannuationDeductionBeforeTaxService
        {
            get
            {
                return this.Context.CreateService<ISuperannuationDeductionBeforeTaxPayrollCategoryService>(false);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Picks the delete service from the runtime type of the summary; an item matching none of
        /// the five types is ignored without error.
        /// </summary>
        public void DeletePayrollCategory(UIObject item)
        {
            if (item is UIDeductionPayrollCategorySummary)
            {
                this.DeductionPayrollCategoryService.DeleteItem(((UIDeductionPayrollCategorySummary)item).Id);
            }
            else if (item is UIEntitlementPayrollCategorySummary)
            {
                this.EntitlementPayrollCategoryService.DeleteItem(((UIEntitlementPayrollCategorySummary)item).Id);
            }
            else if (item is UIExpensePayrollCategorySummary)
            {
                    this.ExpensePayrollCategoryService.DeleteItem(((UIExpensePayrollCategorySummary)item).Id);
            }
            else if (item is UIWagesPayrollCategorySummary)
            {
                    this.WagesPayrollCategoryService.DeleteItem(((UIWagesPayrollCategorySummary)item).Id);
            }
            else if (item is UISuperannuationPayrollCategorySummary)
            {
                UISuperannuationPayrollCategorySummary summary = (UISuperannuationPayrollCategorySummary)item;
                SuperannuationContributionBasis contributionType = summary.ContributionBasis;
                int id = summary.Id;
                // Both after-tax guarantee bases share the after-tax service; any basis other than
                // the three deduction values falls through to the expense service.
                if (contributionType == SuperannuationContributionBasis.DeductionAfterTaxEmployeeGuarantee
                    || contributionType == SuperannuationContributionBasis.DeductionAfterTaxMemberGuarantee)
                {
                    this.SuperannuationDeductionAfterTaxService.DeleteItem(id);
                }
                else if (contributionType == SuperannuationContributionBasis.DeductionBeforeTax)
                {
                    this.SuperannuationDeductionBeforeTaxService.DeleteItem(id);
                }
                else
                {
                    this.SuperannuationExpenseService.DeleteItem(id);
                }
            }
        }

        /// <summary>
        /// A refresh follows only a successful delete, so the employee list and other UI models
        /// drop the deleted card; on failure the cached models are left as they were.
        /// </summary>
        public bool DeleteEmployeeCard(int cardId)
        {
            var deleteSuccess = this.Context.DeleteEmployeeCard(cardId);
            if (deleteSuccess)
            {
                this.ResetDataObject();
                this.GetDataObject();
            }

            return deleteSuccess;
        }

        public UIDefaultAccountsFlat DefaultAccounts { get; set; }

        public UIDefaultAccountList DefaultAccountsList { get; set; }

        public IEnumerable<UICardLookup> AllEmployees { get; set; }

        public UICompanyPreferences CompanyPreference { get; set; }

        /// <summary>
        /// Reads the already loaded DataRecord without reloading, unlike the status queries below.
        /// </summary>
        public int GetCurrentPayrollYear()
        {
            return this.DataRecord.CurrentYear;
        }

        /// <summary>
        /// GetDataObject runs first to refresh the cached date, and as a side effect it replaces
        /// CompanyPreference, AllEmployees, DefaultAccounts and DefaultAccountsList.
        /// </summary>
        public DateTime? GetTaxTableRevision()
        {
            this.GetDataObject();
            return this._taxTableRevisionDate;
        }

        public bool IsPayrollLoaded()
        {
            this.GetDataObject();

            return this._isPayrollLoaded;
        }

        public bool HasPayrollSetting()
        {
            this.GetDataObject();

            return this._hasPayrollSetting;
        }

        /// <summary>
        /// True only when all six link accounts are chosen. DefaultAccounts must already have been
        /// built by GetDataObject, otherwise this throws NullReferenceException.
        /// </summary>
        public bool HasLinkAccountSetup()
        {
            if (this.DefaultAccounts.TaxDeducationsPayableAccount != null && this.DefaultAccounts.WagesExpenseAccount != null && this.DefaultAccounts.EmploymentExpenseAccount != null && this.DefaultAccounts.BankAccountElectronicPayments != null && this.DefaultAccounts.BankAccountChequePayments != null && this.DefaultAccounts.BankAccountCashPayments != null)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Throws NoDataFound when the context has no container. The flags are captured before the
        /// UI models are rebuilt, and the payroll settings are returned for the base class to wrap.
        /// </summary>
        public override IPayrollSettings GetDataObject()
        {
            IESAPayrollContainer container = this.Context.GetContainerObject();
            if (container == null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoDataFound);
            }

            this._isPayrollLoaded = container.IsPayrollLoaded;
            this._hasPayrollSetting = container.HavePayrollSetting;
            this._taxTableRevisionDate = container.TaxTableRevisionDate;
            // The as-cast yields null when the preferences object is not IIntCompanyPreferences,
            // and that null is passed straight to ConstructUIModel.
            IIntCompanyPreferences companyPreferences = container.CompanyPreferences as IIntCompanyPreferences;
            
            this.CompanyPreference = this.ConstructUIModel<IIntCompanyPreferences, UICompanyPreferences>(companyPreferences);
            this.BuildEmployeeUiModel(container.AllEmployeeLookups);
            this.BuildDefaultAccoutsUiModel(container.DefaultAccountSetting);

            return container.PayrollSettings;
        }

        private void BuildEmployeeUiModel(IEnumerable<ICardLookup> employees)
        {
            this.AllEmployees = this.ConstructUIModelList<ICardLookup, UIObjectList<UICardLookup, ICardLookup>, UICardLookup>(employees);
        }
        /// <summary>
        /// The list gets the context before it is flattened into DefaultAccounts. The flat model is
        /// then set up and given a fresh default-account service as its validator, so both views
        /// come from the same settings.
        /// </summary>
        private void BuildDefaultAccoutsUiModel(IEnumerable<IDefaultAccountSetting> defaultAccountSetting)
        {
            UIDefaultAccountList retUiDefaultAccounts = this.ConstructUIModelList<IDefaultAccountSetting, UIDefaultAccountList, UIDefaultAccount>(defaultAccountSetting);
            retUiDefaultAccounts.SetContext(this.Context);

            this.DefaultAccountsList = retUiDefaultAccounts;
            this.DefaultAccounts = this.ConstructUIModel<UIDefaultAccountList, UIDefaultAccountsFlat>(retUiDefaultAccounts);
            this.SetupUIModel(this.DefaultAccounts);
            this.DefaultAccounts.SetValidator(this.Context.CreateService<IDefaultAccountSettingsService>(false));

        }
        /// <summary>
        /// Only clears the container. DeleteEmployeeCard and RefreshContainer follow it with
        /// GetDataObject so that the UI models are rebuilt.
        /// </summary>
        public void ResetDataObject()
        {
            this.Context.ResetContainer();
        }
        /// <summary>
        /// Writes only the settings whose account matches one of the six chosen link accounts, one
        /// update per setting. It needs all six accounts set, so check HasLinkAccountSetup first.
        /// For settings A (matches), B (no match), C (matches, error) and D (matches), A is saved,
        /// B is skipped, C stops the loop and D is never reached.
        /// </summary>
        public void SaveLinkAccount()
        {
            IESAPayrollContainer container = this.Context.GetContainerObject();
            if (container == null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoDataFound);
            }

            foreach (IDefaultAccountSetting item in container.DefaultAccountSetting)
            {
                bool isLinkAccountToBUDG = item.AccountId == this.DefaultAccounts.TaxDeducationsPayableAccount.Id
                                                    || item.AccountId == this.DefaultAccounts.WagesExpenseAccount.Id
                                                    || item.AccountId == this.DefaultAccounts.EmploymentExpenseAccount.Id
                                                    || item.AccountId == this.DefaultAccounts.BankAccountElectronicPayments.Id
                                                    || item.AccountId == this.DefaultAccounts.BankAccountChequePayments.Id
                                                    || item.AccountId == this.DefaultAccounts.BankAccountCashPayments.Id;

                if (!isLinkAccountToBUDG)
                {
                    continue;
                }

                // A setting with an error-severity result ends the whole method, not just this
                // item, and updates already made are not rolled back.
                if (this.DefaultAccountSettingsService.Validate(item).Any(x => x.Severity == Severity.Error))
                {
                    return;
                }

                this.DefaultAccountSettingsService.UpdateDefaultAccounts(new List<IDefaultAccountSetting> { item });
            }
        }

        /// <summary>
        /// CurrentYear is stamped from today's date before the insert, so a new company no longer
        /// has the zero year that CanDisplayConfirmationMessage checks for.
        /// </summary>
        public void InsertPayrollSettingsAndSystemPayrollCategories()
        {
            this.DataRecord.BusinessObject.CurrentYear = VALNEVIK.Huxley.Utilities.DateUtility.GetPayrollYear(DateTime.Now);
            this.ObjectService.InsertPayrollSettingsAndSystemPayrollCategories(this.DataRecord.BusinessObject);
            this.ResetData(true);
        }

        /// <summary>
        /// With no payroll settings yet, it inserts them together with the system categories and
        /// hands back the refreshed DataRecord in place of objectToSave. Otherwise objectToSave
        /// passes through unchanged. HasPayrollSetting reloads, so this can throw NoDataFound.
        /// </summary>
        protected override object SaveChangesPerformSave(object objectToSave)
        {
            if (!this.HasPayrollSetting())
            {
                this.InsertPayrollSettingsAndSystemPayrollCategories();

                return this.DataRecord;
            }

            return objectToSave;
        }

        /// <summary>
        /// Overwrites DataRecord's business object with the container's settings, discarding
        /// unsaved edits to it, and also rebuilds the other UI models.
        /// </summary>
        public void ResetPayrollSettings()
        {
            this.DataRecord.InjectBusinessObject(this.GetDataObject());
        }
        
        public void RefreshContainer()
        {
            this.Context.ResetContainer();
            this.GetDataObject();
        }

        #endregion

        /// <summary>
        /// Returns early, and skips the local validation as well, when the container is not an ESA
        /// payroll container or CompanyPreferences is not a UICompanyPreferences.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);


            IESAPayrollContainer esaContainer = container as IESAPayrollContainer;
            if (esaContainer == null)
            {
                return;
            }

            UICompanyPreferences companyPref = this.CompanyPreferences as UICompanyPreferences;
            if (companyPref == null)
            {
                return;
            }

            esaContainer.CompanyPreferences = companyPref.BusinessObject;
            esaContainer.PayrollSettings = this.DataRecord.BusinessObject;

            // The container's list is replaced with only the accounts that have an AccountId, so
            // unassigned rows are never sent. If DefaultAccountsList was never built, the
            // container keeps whatever the base step left.
            if (this.DefaultAccountsList != null)
            {
                esaContainer.DefaultAccountSetting = new List<IDefaultAccountSetting>();
                foreach (UIDefaultAccount item in this.DefaultAccountsList.ToList())
                {
                    if (item.BusinessObject.AccountId.HasValue)
                    {
                        esaContainer.DefaultAccountSetting.Add(item.BusinessObject);
                    }
                }
            }

            // Local validation results are added only when DataRecord implements
            // IUIValidatableLocal.
            IUIValidatableLocal validatableObject = this.DataRecord as IUIValidatableLocal;
            if (validatableObject != null)
            {
                results.AddRange(validatableObject.ValidationResultsLocal());
            }
        }


        /// <summary>
        /// Once a save succeeds, the employee, employment, payroll category and default-account
        /// caches are cleared so later reads do not show stale sets.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            this.Context.ClearCache(SetType.EmployeeCards);
            this.Context.ClearCache(SetType.PayrollCategories);
            this.Context.ClearCache(SetType.DefaultAccountSettings);
            this.Context.ClearCache(SetType.EmployeeCardsEmployment);
        }

        /// <summary>
        /// Copies the context's company preferences business object into this controller's
        /// CompanyPreferences, and does nothing if either one is not a UICompanyPreferences.
        /// </summary>
        public void UpdateNewCompanyPreferencesBusinessObject()
        {
            UICompanyPreferences esaPayrollsSettingsCompanyPreferences = this.CompanyPreferences as UICompanyPreferences;
            if (esaPayrollsSettingsCompanyPreferences == null)
            {
                return;
            }

            UICompanyPreferences uiCompanyPreferences = this.Context.CompanyPreferences as UICompanyPreferences;
            if (uiCompanyPreferences == null)
            {
                return;
            }

            esaPayrollsSettingsCompanyPreferences.InjectBusinessObject(uiCompanyPreferences.BusinessObject);
        }

        /// <summary>
        /// A CurrentYear of 0 marks a company that has not had payroll settings inserted yet. For
        /// example, year 0 with hideConfirmationMessage false gives true, and any set year gives
        /// false.
        /// </summary>
        public bool CanDisplayConfirmationMessage(bool hideConfirmationMessage)
        {
            bool isNewCompany = this.DataRecord.BusinessObject.CurrentYear == 0;

            return isNewCompany && !hideConfirmationMessage;
        }
    }
}
