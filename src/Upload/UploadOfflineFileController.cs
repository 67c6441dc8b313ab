/*
 * Controller for uploading an offline company file. New migrate settings records come from the
 * object service with their source path cleared. IsLaunchFromRestore reads a flag from the third
 * launch parameter. ValidateOfflineFileActivationState opens the offline file, checks its local
 * licence, confirms it with the licence service and releases the file in a finally on every exit
 * path.
 */
using VALNEVIK.Huxley.API.Entities.Security;
using VALNEVIK.Huxley.API.Presentation;
using VALNEVIK.Huxley.API.Security.Licensing;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Migrator;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    public class UploadOfflineFileController : BaseControllerBusinessObject
        <IMigrateMyoFileServiceHelper, IMigrateMyoFileSettings, IMigrateMyoFileSettings,
        UIMigrateMyoFileSettingsList, UIMigrateMyoFileSettings>
    {
        private static readonly VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.ILogger Logger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.LogManager.GetCurrentClassLogger();

        #region Override Property
        /// <summary>
        /// Hides the base Context with an 'as' cast, which yields null when the base context is not
        /// an IUploadOfflineFileContext. Context.Presenter below would then throw.
        /// </summary>
        public new IUploadOfflineFileContext Context
        {
            get
            {
                return base.Context as IUploadOfflineFileContext;
            }
        }

        #endregion

        public override IMigrateMyoFileSettings GetNewItem()
        {
            return ObjectService.GetMigrateMyoFileSettings();
        }

		protected override void OnAfterDataRecordCreated(UIMigrateMyoFileSettings dataRecord)
        {
            // Every new record starts with an empty source path.
            dataRecord.SourceMyoFilePath = string.Empty;
		}

        public bool IsLaunchFromRestore
        {
            get
            {
                // Parameters must be an object[] or the cast throws. Index 2 must exist and be
                // non-null to be read, and a non-bool value there throws on unboxing. For example,
                // {a, b, true} gives true, while {a, b} or {a, b, null} gives false.
                if (EntInfo.Parameters != null && ((object[])EntInfo.Parameters).Length > 2)
                {
                    if (((object[])EntInfo.Parameters)[2] != null)
                    {
                        return (bool)(((object[])EntInfo.Parameters)[2]);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Validate Offline File Activation State. It opens the offline company file, creates its licence service and queries the activation service.</summary>
        /// <returns> OfflineFileActivationValidationResult as described:
        /// * NotActivated: the local licence status shows as not activated.
        /// * ActivatedInUsImplementation: the activation service did not confirm an activated licence.
        /// * ValidationFailed: a general error occured while retrieving licence information locally or when confirming with the activation service.
        /// * ActivationConfirmed: a connection with the activation service was sucessfully made and licence is activated online and confirmed.
        /// </returns>
        public OfflineFileActivationValidationResult ValidateOfflineFileActivationState(string sourceFilePath)
        {
            Logger.Information("Company File: upload offline company file activation validation started.");

            // Fetched before the try so the finally sees whatever this returned, null included.
            IUICompanyFile uiCompanyFile = UploadOfflineFileUtilities.GetOfflineCompanyFile(sourceFilePath, Context.Presenter);
            try
            {
                if (uiCompanyFile == null)
                {
                    Logger.Error($"Upload Offline file: Failed to get Company File which is required to validate offline file activation state.");
                    return OfflineFileActivationValidationResult.ValidationFailed;
                }

                // The local check comes first, so the licence service is only contacted for files
                // that are activated locally.
                if (!uiCompanyFile.Licence.IsActivated)
                {
                    Logger.Information("Company File: upload offline company file activation validation completed." +
                        " Result=NotActivated, Reason=LocalLicenceNotActivated");
                    return OfflineFileActivationValidationResult.NotActivated;
                }

                try
                {
                    ICompanyFileLicence confirmedLicence = uiCompanyFile.CreateService<ILicenceService>().Confirm();
                    // A null confirmation and one that is not activated both map to
                    // ActivatedInUsImplementation. Only an exception leads to ValidationFailed
                    // here.
                    OfflineFileActivationValidationResult result = confirmedLicence != null && confirmedLicence.IsActivated ?
                        OfflineFileActivationValidationResult.ActivationConfirmed : OfflineFileActivationValidationResult.ActivatedInUsImplementation;
                    Logger.Information("Company File: upload offline company file activation validation completed." +
                        " Result={0}, Reason=ActivationServiceConfirmed", result);
                    return result;
                }
                catch (Exception e)
                {
                    // The exception is logged and not rethrown, so callers only see the
                    // ValidationFailed result.
                    Logger.ErrorException($"Failed to confirm licence with activation service." +
                        $" This may indicate an issue with the activation service or that the file is not properly activated.", e);
                    return OfflineFileActivationValidationResult.ValidationFailed;
                }
            }
            finally
            {
                // Runs on each return, including the early null and NotActivated exits and the
                // catch path.
                UploadOfflineFileUtilities.ReleaseOfflineCompanyFile(uiCompanyFile, Context.Presenter);
            }
        }
    }
}
