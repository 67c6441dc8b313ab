/*
 * Manages a preferences record for email sending. When a record is loaded or created, the company
 * preferences and the default send-email profile are read from the context's container and
 * attached to it as UI models. A blank sender name or reply-to address is filled from the
 * company's details. When the record is saved, the preferences go back into the container, along
 * with default invoice form values if the container has none. The controller also lists invoice
 * form templates, resolves the default form name through several stores, and reports wizard
 * progress to telemetry without letting failures escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Interactions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.EmailAssistant;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Interactions;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources.Interactions.UserMessages;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.RF.Framework.Forms;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.EmailAssistant
{
    public class EmailAssistantController : BaseControllerBusinessObject<IUIPreferences, UIPreferences>
    {
        /// <summary>
        /// Shared by all instances; used only to record telemetry failures.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created on first tracking call if unset; being protected, a subclass can assign it
        /// beforehand.
        /// </summary>
        protected ITelemetryTracker TelemetryTracker;
        /// <summary>
        /// Sent to the container on save only when the container has no values of its own.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> DefaultInvoiceFormValues { get; set; }
        private IFormsFactory _formsFactory;
        private ICompanyDefaultFormContainerService _companyDefaultFormContainerService;
        private ICompanyDefaultFormImplementation _localStorageImplementation;

        protected override void OnAfterDataRecordLoaded(UIPreferences dataRecord)
        {
            UpdateCompanyDetails(dataRecord);
        }

        protected override void OnAfterDataRecordCreated(UIPreferences dataRecord)
        {
            UpdateCompanyDetails(dataRecord);
        }

        private void UpdateCompanyDetails(UIPreferences dataRecord)
        {
            var companySendEmailProfileContext = Context as ICompanySendEmailProfileContext;
            // For a context without send-email profiles the record gets no profile or preferences
            // models.
            if (companySendEmailProfileContext == null)
                return;

            var companySendEmailProfileContainer = companySendEmailProfileContext.GetContainerObject();

            var companyPreferences =
                    ConstructUIModel<IIntCompanyPreferences, UICompanyPreferences> (companySendEmailProfileContainer.CompanyPreferences);

            companyPreferences.SetContext(Context);

            // This edits the profile object held by the container's own preferences, so the
            // filled-in defaults also stay in the container.
            var companySettings = companySendEmailProfileContainer.CompanyPreferences.DefaultSendEmailProfile;

            // A null or empty FromName or ReplyToEmail falls back to the company name or email.
            companySettings.FromName = companySettings.FromName.SetIfEmpty(Context.Company.CompanyName);
            companySettings.ReplyToEmail = companySettings.ReplyToEmail.SetIfEmpty(Context.Company.Email);

            var companySendEmailProfile = ConstructUIModel<ICompanySendEmailProfile, UICompanySendEmailProfile>(companySettings);
            companySendEmailProfile.SetContext(Context);

            dataRecord.SetCompanySendEmailProfile(companySendEmailProfile);
            dataRecord.SetCompanyPreferences(companyPreferences);
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            // A direct cast, so a container of another type throws `InvalidCastException`.
            var webApiContainer = (ICompanySendEmailProfileContainer) container;

            // The cast relies on the preferences model set by `UpdateCompanyDetails` on load or
            // create.
            webApiContainer.CompanyPreferences = ((UICompanyPreferences) DataRecord.CompanyPreferences).BusinessObject;

            // Values already in the container win over this controller's defaults.
            if (webApiContainer.DefaultInvoiceFormValues == null)
            {
                webApiContainer.DefaultInvoiceFormValues = DefaultInvoiceFormValues;
            }
        }

        public IList<IUIValidationResult> Validate()
        {
            // Only the send-email profile is validated; the company preferences are not.
            var validationResults = DataRecord.CompanySendEmailProfile.Validate();
            return validationResults;
        }

        public void SetContentDelivery(ContentDelivery value)
        {
            if (DataRecord != null && DataRecord.CompanySendEmailProfile != null)
                DataRecord.CompanySendEmailProfile.SendEmailOption = value;
        }

        public List<KeyValuePair<FormTemplateDefinition, string>> GetFormTemplateDefinitions(FormSubCategories subcat)
        {
            // Each invoice template of the subcategory is paired with its own name for display.
            return GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Invoice, subcat)
                .ToList().Select(templateDef => new KeyValuePair<FormTemplateDefinition, string>(templateDef, templateDef.FormTemplateName)).ToList();
        }

        public string GetDefaultFormName(CompanyDefaultFormType formType)
        {
            // The lookup order is the stored database value, then local storage, then the built-in
            // default for the type. A value found outside the database is written back there, so
            // the next call finds it at the first step.
            string lastUsedFormStoredInDB = GetCompanyDefaultFormContainerService().GetStoredLastUsedFormsValue(formType);

            if (string.IsNullOrEmpty(lastUsedFormStoredInDB))
            {
                string lastUsedFormStoredInLocal = GetLocalStorageImplementation().GetStoredLastUsedFormsValue(formType);

                if (string.IsNullOrEmpty(lastUsedFormStoredInLocal))
                    lastUsedFormStoredInLocal = CompanyDefaultForms.GetCompanyDefaultFormNameByType(formType);

                GetCompanyDefaultFormContainerService().SetStoredLastUsedFormsValue(formType, lastUsedFormStoredInLocal);

                lastUsedFormStoredInDB = lastUsedFormStoredInLocal;
            }

            return lastUsedFormStoredInDB;
        }

        public void ActivateOnlineEmail()
        {
            // Sets delivery to email before marking online email on, and each step skips if its
            // target is missing.
            SetContentDelivery (ContentDelivery.Email);

            if (DataRecord != null && DataRecord.CompanyPreferences != null)
                DataRecord.CompanyPreferences.IsOnlineEmail = true;
        }

        public bool HasEnabledOnlineEmail()
        {
            return CompanyPreferences.IsOnlineEmail;
        }

        protected virtual IFormsFactory GetFormsFactory()
        {
            // The forms factory is fetched once and then reused.
            return _formsFactory ?? (_formsFactory = RFFactory.GetFormsFactory());
        }

        protected virtual ICompanyDefaultFormContainerService GetCompanyDefaultFormContainerService()
        {
            if (_companyDefaultFormContainerService == null)
            {
                _companyDefaultFormContainerService = Context.CreateService<ICompanyDefaultFormContainerService>(false);

                // A service that cannot be created is reported as a UI exception instead of
                // returning null.
                if (_companyDefaultFormContainerService == null)
                    throw new HuxleyUIException(UIExceptionCode.ApplicationServiceNotFound);
            }
            return _companyDefaultFormContainerService;
        }

        protected virtual ICompanyDefaultFormImplementation GetLocalStorageImplementation()
        {
            // Local storage is built once per controller from the current context.
            return _localStorageImplementation ?? (_localStorageImplementation = new CompanyDefaultFormLocalStorageImplementation(Context));
        }

        public void TrackWizardProgress(string feature, TrackableMetricValue.WizardPage page, TrackableMetricValue.WizardAction action)
        {
            // A blank feature name or a page of `None` is silently ignored.
            if (string.IsNullOrWhiteSpace(feature) || page == TrackableMetricValue.WizardPage.None)
                return;

            try
            {
                TelemetryTracker = TelemetryTracker
                    ?? new TelemetryTracker(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled);

                TelemetryTracker.TrackWizardProgress(feature, page, action);
            }
            catch(Exception ex)
            {
                // Any tracking failure is logged and swallowed, so the wizard goes on.
                _logger.Error("Unable to track wizard progress.", ex);
            }
        }
    }
}
