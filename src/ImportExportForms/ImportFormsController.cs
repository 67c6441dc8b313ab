/*
 * Drives the custom-form import wizard. It keeps the wizard's settings in the session store and
 * checks that the chosen folder holds custom form files. It then runs the import through
 * IImportExportFormsService and passes the service's progress callbacks on to the progress bar.
 * The settings are created once per session with defaults from the service, and later controller
 * instances reuse them until ResetWizardData clears them. StartProcess is the progress bar's entry
 * point: it calls ImportForms, which keeps the progress handler attached only while the import
 * call runs.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Attribute;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExportForms
{
    public class ImportFormsController : BaseControllerBusinessObject<ImportFormsSettings, UIImportFormsSettings>, IProgressBarController, OnlineBackupRestore.IOnlineBackupRestoreEnabled
    {
        /// <summary>
        /// Per-instance cache of the wizard settings, filled lazily by GetDataObject from the
        /// session store.
        /// </summary>
        private ImportFormsSettings _wizardData;

        /// <summary>
        /// Null when the parameterless constructor is used; IsOnlineBackupRestoreEnabled then
        /// builds one from Context on its first call.
        /// </summary>
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;

        public ImportFormsController()
        {
        }

        public ImportFormsController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            this._onlineBackupRestoreHelper = onlineBackupRestoreHelper;
        }

        public override ImportFormsSettings GetDataObject()
        {
            var wizardData = _wizardData;

            // Lookup order is the field, then the session entry, then new defaults. Defaults are
            // written back to the session so that other controller instances in the same session
            // get the same object.
            if (wizardData == null)
            {
                _wizardData = SessionStore.GetObject(StoreKeys.ImportFormsSettings) as ImportFormsSettings;

                if (_wizardData == null)
                {
                    _wizardData = new ImportFormsSettings
                    {
                        FolderPath = ImportService.DefaultFolderPath,
                        LogFileName = ImportService.LogFileName,
                        ImportDuplicateCheckMode = DuplicateCheckMode.Description
                    };

                    SessionStore.SetObject(StoreKeys.ImportFormsSettings, _wizardData);
                }
            }

            return _wizardData;
        }

        public void ResetWizardData()
        {
            // Only the session entry is removed and this instance keeps its _wizardData field. A
            // later GetDataObject on this instance still returns the cached object, while a new
            // controller falls through to fresh defaults.
            SessionStore.ClearKey(StoreKeys.ImportFormsSettings);
        }

        /// <summary>
        /// Returns true if there is at least 1 custom form file in the folder path.
        /// This means that operator is able to import custom forms.
        /// </summary>
        /// <returns></returns>
        public bool CanImport()
        {
            var fileList = ImportService.GetCustomFormFiles(DataRecord.FolderPath);
            return fileList.Any();
        }

        public void ImportForms()
        {
            // The import export service can call back during the import process
            // The progress text and percentage are passed on to update the progress bar.
            ImportService.ImportExportFormProgress += ImportService_ImportExportFormProgress;
            try
            {
                // Results are stored on the business object behind DataRecord; the duplicate check
                // mode starts as Description when GetDataObject builds the defaults.
                DataRecord.BusinessObject.ImportResults = ImportService.ImportCustomForms(DataRecord.FolderPath, DataRecord.ImportDuplicateCheckMode);
            }
            finally
            {
                // Unsubscribing in finally keeps the handler from staying attached when the import
                // throws.
                ImportService.ImportExportFormProgress -= ImportService_ImportExportFormProgress;
            }
        }

        void ImportService_ImportExportFormProgress(object sender, ImportExportFormsProgressEventArgs args)
        {
            this.InvokePercentComplete(args.Text, args.Percent);
        }

        private IImportExportFormsService ImportService
        {
            // CreateService is called on every access; the service is not held in a field.
            get { return base.Context.CreateService<IImportExportFormsService>(false); }
        }

        #region Implementation of IProgressBarController

        public bool IsCancelSupported
        {
            get { return false; }
        }

        public void StartProcess()
        {
            // Runs the import synchronously on the caller's thread; progress is reported through
            // PercentComplete while it runs.
            ImportForms();
        }

        public void CancelProcess()
        {
            // Goes with IsCancelSupported returning false; any call throws.
            throw new NotSupportedException();
        }

        public event VALNEVIK.Huxley.UI.Framework.Utilities.PercentCompletedEventHandler PercentComplete;

        private void InvokePercentComplete(string text, decimal progress)
        {
            // With no subscribers the progress update is dropped.
            if (this.PercentComplete != null)
            {
                this.PercentComplete(this, new PercentCompletedEventHandlerArgs { Completed = progress, TaskName = text });
            }
        }
        #endregion

        public bool IsOnlineBackupRestoreEnabled()
        {
            // Lazy creation covers the parameterless constructor; a helper passed to the other
            // constructor is used as it is.
            if (this._onlineBackupRestoreHelper == null)
            {
                this._onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(this.Context);
            }

            return this._onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }
    }
}
