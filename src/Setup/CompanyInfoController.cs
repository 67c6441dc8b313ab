/*
 * Shows the open file's single company record to the UI, with licence-derived flags that decide
 * which fields can be edited. Data loads through the company service: the list holds every
 * company, and the one shown is its first entry. After a save, the serial number is sent to the
 * licence service when both read-only flags allow it and its normalised value differs from the
 * session licence. An online file's changed company name is also sent to the cloud file service.
 * SetWarnDuplicatePreference is the only place that writes preferences, and it clears the
 * preferences cache afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.CodeAnnotations;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Security.Licensing;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Entry;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Company;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Resources.Images;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    [Obfuscation(Exclude = false, ApplyToMembers = false)]
    public class CompanyInfoController : BaseControllerRootEntity<ICompanyService, ICompany, UICompanyList, UICompany>
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        #region Constructors

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Context behind a typed view. The cast throws InvalidCastException if the
        /// base context is not an ICompanyInfoContext, so the controller relies on being given that
        /// context.
        /// </summary>
        public new ICompanyInfoContext Context
        {
            get { return (ICompanyInfoContext)base.Context; }
        }

        #endregion

        #region CRUD overrides

        protected override IEnumerable<ICompany> GetDataObjectList()
        {
            return ObjectService.GetAllItems();
        }

        public override ICompany GetDataObject()
        {
            // A record with no Id has nothing stored to load, so null is returned instead of
            // querying the service.
            if (EntInfo.Id != null)
            {
                return ObjectService.GetItemById((int)EntInfo.Id);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Methods

        public void SetWarnDuplicatePreference()
        {
            // Reads the whole preferences object, changes one flag and writes it back. The
            // Preferences cache is then cleared so cached preference values are not reused after
            // the write.
            var prefService = Context.CreateService<ICompanyPreferencesService>(false);
            var preferences = (IIntCompanyPreferences)prefService.GetPreferences();
            preferences.WarnDuplicateInvoice = true;
            prefService.SetPreferences(preferences);
            Context.ClearCache(SetType.Preferences);
        }

        #endregion

        /// <summary>
        /// Does not call the base method, so no base post-creation step runs for company records.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICompany dataRecord)
        {
        }

        #region Public Members

        [MethodName("NumberOfWorkStationLicences")]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public string NumberOfWorkStationLicences
        {
            get
            {
                // Gives the licence's concurrent-user limit as text, or an empty string when there
                // is no context or no licence.
                return this.Context != null && this.Context.CompanyLicence != null
                    ? this.Context.CompanyLicence.MaxConcurrentUsers.ToString()
                    : string.Empty;
            }
        }

        [MethodName("Company")]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public UICompany Company
        {
            // The screen binds to one record: the first item of the loaded list, or null when
            // nothing loaded.
            get { return DataList.Count > 0 ? DataList[0] : null; }
        }

        [MethodName("IsCompanyInfoReadonly")]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public bool IsCompanyInfoReadonly
        {
            get
            {
                var licence = Context.CompanyLicence;
                // Company info is editable only when a licence exists, is neither a sample nor a
                // tutorial file, and its read-only status reports not read-only. A missing licence
                // counts as read-only.
                return licence == null || licence.IsSampleFile || licence.IsTutorialFile
                    || licence.ReadOnlyStatus.IsReadOnly();
            }
        }

        [MethodName("IsSerialNumberReadonly")]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public bool IsSerialNumberReadonly
        {
            get
            {
                var licence = Context.CompanyLicence;
                // The serial number locks once the licence is activated, when the user or the
                // check-in/out state made it read-only, or when the ActivatedInAnotherCountry flag
                // is set. A missing licence also locks it.
                return licence == null || licence.IsActivated 
                    || licence.UserSelectedReadOnly || licence.CheckedInOutReadOnly
                    || licence.ReadOnlyStatus.HasFlag(ReadOnlyStatus.ActivatedInAnotherCountry);
            }
        }

        public IEnumerable<IValidationResult> ValidateLicence()
        {
            // When a proxy service is required, validation is skipped and an empty result is
            // returned. The same happens when no licence service can be created.
            if(Context.ProxyServiceRequired)
            {
                return Enumerable.Empty<IValidationResult>();
            }

            var licenceService = Context.CreateService<ILicenceService>(false);

            return licenceService != null ? licenceService.ValidateLicence() : Enumerable.Empty<IValidationResult>();
        }

        public ILicenceService LicenceService
        {
            // Asks the context for a service on each access rather than holding one.
            get { return Context.CreateService<ILicenceService>(false); }
        }

        public ICloudFileClientService CloudFileClientService
        {
            get { return Context.CreateCollabService<ICloudFileClientService>(); }
        }

        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        {
            // Base save processing runs first, so the licence and cloud updates below happen only
            // after it returns.
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);
            // Both flags must allow editing before the serial numbers are compared. This also
            // guarantees CompanyLicence is not null here, since either flag is true when it is
            // null.
            if (!IsCompanyInfoReadonly && !IsSerialNumberReadonly)
            {
                // Both sides are normalised before comparing, so formatting differences alone do
                // not trigger a licence update.
                var normalisedUISerialNumber = FormattingUtility.NormaliseSerialNumber(DataRecord.SerialNumber);
                var normalisedSessionSerialNumber =
                    FormattingUtility.NormaliseSerialNumber(Context.CompanyLicence.SerialNumber);

                if (normalisedUISerialNumber != normalisedSessionSerialNumber)
                {
                    LicenceService.UpdateLicence(normalisedUISerialNumber);
                }
            }

            // Only online files whose edited name differs from the context's current company name
            // are sent to the cloud service.
            if (Context.IsOnlineFile && DataRecord.CompanyName != Context.Company.CompanyName)
            {
                // A cloud failure is logged and swallowed, so it does not undo or fail the local
                // save.
                try
                {
                    CloudFileClientService.UpdateCompanyFileCompanyName(Context.Id, DataRecord.CompanyName);
                }
                catch (Exception ex)
                {
                    Logger.ErrorException("Faild to update company name in collab", ex);
                }
            }
        }
        #endregion
    }
}
