/*
 * Edits the company's credit terms and its default customer and supplier preferences. A new item
 * and a loaded item both come from the same preferences container on the context. After either,
 * the record is overwritten with values from a preferences object passed as the first entry
 * parameter, if one was given. Saving writes through the preferences service and then clears the
 * preferences cache. Container processing puts the record's business object into the container and
 * collects its local validation results.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.CodeAnnotations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.BasicTypes;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Resources;
using static VALNEVIK.Huxley.UI.Resources.Constants;
using VALNEVIK.Huxley.UI.Resources.Display;
using VALNEVIK.Huxley.UI.Framework.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    [Serializable]
    [Obfuscation(Exclude = false, ApplyToMembers = false)]
    public class PreferencesCreditTermsController : BaseControllerBusinessObject<ICompanyPreferencesService, IIntCompanyPreferences, UICompanyPreferences>
    {
        #region Constructors

        #endregion

        #region Properties

        public new IPreferencesContext Context
        {
            // When the base context is not a preferences context, a new wrapper is built around it
            // on every access. Any state held only by that wrapper is therefore not kept between
            // accesses.
            get { return (base.Context is IPreferencesContext) ? (IPreferencesContext)base.Context : new PreferencesContext(base.Context); }
        }

        #endregion

        #region Methods

        public override IIntCompanyPreferences GetNewItem()
        {
            // No new object is built: a new item is the preferences object the container already
            // holds, or null when there is no container.
            var container = Context.GetContainerObject();
            if (container == null)
            {
                return null;
            }

            return container.CompanyPreferences;
        }

        /// <summary>
        /// Price level information is not applicable for AccountRight CA. This method returns false for ProductCode == CA.
        /// </summary>
        /// <returns></returns>
        [MethodName(FormActionMethodNames.IsPriceLevelApplicable)]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public bool IsPriceLevelApplicable()
        {
            // Price levels are hidden for one product code and shown for all others.
            return Context.ProductProfile.ProductCode != ProductCode.AccountRightCA;
        }

        #endregion

        protected override void OnAfterDataRecordCreated(UICompanyPreferences dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);

            // Parameter values are applied after base creation, so they overwrite the values the
            // new record starts with.
            UpdateDataRecordWithParameters();
        }

        #region CRUD overrides

        public override IIntCompanyPreferences GetDataObject()
        {
            var container = Context.GetContainerObject();
            if (container == null)
            {
                return null;
            }

            return container.CompanyPreferences;
        }

        protected override void OnAfterDataRecordLoaded(UICompanyPreferences dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // Applied after the base load as well, so a passed-in preferences object overrides
            // stored values on both paths.
            UpdateDataRecordWithParameters();
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Set to true once a preferences parameter has been applied. Nothing in this class sets it
        /// back to false.
        /// </summary>
        [MethodName("BasedOnPreferencesParameter")]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public bool BasedOnPreferencesParameter { get; protected set; }

        public void UpdateDataRecordWithParameters()
        {
            // Missing, empty or non-preferences parameters leave the record and the flag
            // unchanged.
            if (EntInfo.Parameters == null)
            {
                return;
            }

            if (!EntInfo.Parameters.Any())
            {
                return;
            }

            var preferences = (EntInfo.Parameters)[0] as UICompanyPreferences;
            if (preferences == null)
            {
                return;
            }
            // Only the customer and supplier terms, tax, freight, price level and credit limit
            // fields below are copied. Other fields on the record keep their loaded values.
            BasedOnPreferencesParameter = true;

            // Customer Preferences
            DataRecord.CustomerCreditTerms = preferences.CustomerCreditTerms;
            DataRecord.DefaultCustomerPriceLevelId = preferences.DefaultCustomerPriceLevelId;
            DataRecord.DefaultCustomerTaxStatusTaxCodeId = preferences.DefaultCustomerTaxStatusTaxCodeId;
            DataRecord.CustomerUseCardTaxCode = preferences.CustomerUseCardTaxCode;
            DataRecord.DefaultCustomerFreightTaxCodeId = preferences.DefaultCustomerFreightTaxCodeId;
            DataRecord.DefaultCreditLimitCustomer = preferences.DefaultCreditLimitCustomer;

            // Supplier Preferences
            DataRecord.SupplierCreditTerms = preferences.SupplierCreditTerms;
            DataRecord.DefaultSupplierTaxStatusTaxCodeId = preferences.DefaultSupplierTaxStatusTaxCodeId;
            DataRecord.VendorUseCardTaxCode = preferences.VendorUseCardTaxCode;
            DataRecord.DefaultSupplierFreightTaxCodeId = preferences.DefaultSupplierFreightTaxCodeId;
            DataRecord.DefaultCreditLimitSupplier = preferences.DefaultCreditLimitSupplier;

        }

        #region Updating Terms on more than one Tab in this single GUI

        public void UpdateTerms()
        {
            DataRecord.CustomerCreditTerms = DataRecord.CustomerCreditTerms;
            DataRecord.SupplierCreditTerms = DataRecord.SupplierCreditTerms;
        }

        #endregion

        #region Save Changes Overriding

        protected override object SaveChangesPerformSave(object objectToSave)
        {
            // Returns null without saving when the object is null or is not an
            // ICompanyPreferences.
            if (objectToSave == null)
            {
                return null;
            }
            var companyPreferences = objectToSave as ICompanyPreferences;
            if (companyPreferences == null)
            {
                return null;
            }
            // Preferences are written through the service before the base save runs, and the base
            // result is what gets returned.
            ObjectService.SetPreferences(companyPreferences);
            return base.SaveChangesPerformSave(objectToSave);

        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Runs only after a successful save, so cached preferences are dropped only once the
            // new values are stored.
            Context.ClearCache(SetType.Preferences);
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, System.Collections.Generic.List<IUIValidationResult> results)
        {
            // The type check comes before the base call, so for a container of another type the
            // base step is skipped as well.
            var preferencesContainer = container as IPreferencesContainer;

            if (preferencesContainer == null)
            {
                return;
            }

            base.SetContainerWithObjectsToProcess(container, results);

            // Replaces the container's preferences with the record's business object, then adds
            // the record's local validation results to the shared list.
            preferencesContainer.CompanyPreferences = DataRecord.BusinessObject;

            var companyPreferencesValidatable = DataRecord as IUIValidatableLocal;
            if (companyPreferencesValidatable != null)
            {
                results.AddRange(companyPreferencesValidatable.ValidationResultsLocal());
            }
        }
        #endregion

        #endregion
    }
}
