/*
 * Runs a form-export wizard that reports progress. The wizard settings are built once, holding
 * every form category checked by default, all custom form summaries and the service's default
 * folder and log name, and they are kept in the session store so later wizard steps reuse them.
 * StartProcess runs ExportForms synchronously; it exports the selected forms whose category is
 * still checked and forwards the export service's progress events through PercentComplete.
 * Cancelling is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomForms;
using VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExportForms
{
    public class ExportFormsController : VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerBusinessObject<ExportFormsSettings, UIExportFormsSettings>, IProgressBarController
    {
        private ExportFormsSettings _wizardData;

        /// <summary>
        /// Lookup order is the instance field, then the session entry, then a freshly built object
        /// that is stored in the session before it is returned.
        /// </summary>
        public override ExportFormsSettings GetDataObject() 
        {
            if (_wizardData == null)
            {
                _wizardData = SessionStore.GetObject(StoreKeys.ImportExportForms_ExportFormsSettings) as ExportFormsSettings;
                if (_wizardData == null)
                {
                    var uiFormCategories = GetFormCategories(true).ToList();

                    var uiCustomFormSummaries = CustomFormService.GetCustomFormSummary()
                        .Select(ConstructUIModel<ICustomFormSummary, UICustomFormSummary>)
                        .ToList();
                    // Each summary is given the controller's context after it is constructed.
                    uiCustomFormSummaries.ForEach(f => f.SetContext(Context));

                    _wizardData = new ExportFormsSettings
                        {
                            FormCategories = uiFormCategories,
                            AllForms = uiCustomFormSummaries,
                            FolderPath = ExportService.DefaultFolderPath,
                            LogFileName = ExportService.LogFileName
                        };
                    SessionStore.SetObject(StoreKeys.ImportExportForms_ExportFormsSettings, _wizardData);
                }
            }

            return _wizardData;
        }

        /// <summary>
        /// Only the session entry is removed; this instance keeps returning its cached _wizardData,
        /// while a controller created afterwards builds new settings.
        /// </summary>
        public void ResetWizardData()
        {
            SessionStore.ClearKey(StoreKeys.ImportExportForms_ExportFormsSettings);
        }

        public void ExportForms()
        {
            // The handler is removed in the finally block, so it does not stay attached when the
            // export throws.
            ExportService.ImportExportFormProgress += ExportService_ImportExportFormProgress;

            try
            {
                // Deferred query, evaluated again for each selected form in the filter below.
                var selectedCategory = DataRecord.FormCategories
                    .Where(fc => fc.Checked)
                    .Select(i => i.Category);

                // A selected form is exported only if its category is checked: with forms in
                // categories A and B and only A checked, just A's ids are sent.
                int[] formDefintionIds = DataRecord.SelectedForms
                    .Where(x => selectedCategory.Contains(x.FormCategory))
                    .Select(f => f.Id).ToArray();

                DataRecord.BusinessObject.ExportResults =
                    ExportService.ExportCustomForms(formDefintionIds, DataRecord.FolderPath);
            }
            finally
            {
                ExportService.ImportExportFormProgress -= ExportService_ImportExportFormProgress;
            }
        }

        void ExportService_ImportExportFormProgress(object sender, ImportExportFormsProgressEventArgs args)
        {
            InvokePercentComplete(args.Text, args.Percent);
        }

        private IPresentationService CustomFormService
        {
            get { return Context.CreateService<IPresentationService>(); }
        }

        private IImportExportFormsService ExportService
        {
            get { return Context.CreateService<IImportExportFormsService>(); }
        }

        private IEnumerable<UIFormCategory> GetFormCategories(bool defaultChecked)
        {
            // Every FormCategories value except None becomes a row with the given Checked state;
            // the result is lazy, so GetDataObject materialises it with ToList.
            return Enum.GetValues(typeof(FormCategories))
                .Cast<FormCategories>()
                .Where(x => x != FormCategories.None)
                .Select(c => new UIFormCategory
                {
                    Category = c,
                    Description = c.GetLocalisedText(ProductProfile),
                    Checked = defaultChecked
                });
        }

        #region Implementation of IProgressBarController
        public bool IsCancelSupported
        {
            get { return false; }
        }

        public void StartProcess()
        {
            ExportForms();
        }

        public void CancelProcess()
        {
            // IsCancelSupported is false, so this throws if it is called anyway.
            throw new NotSupportedException();
        }

        public event PercentCompletedEventHandler PercentComplete;

        private void InvokePercentComplete(string text, decimal progress)
        {
            // Raised only when there are subscribers; the export's text and percent are passed as
            // TaskName and Completed.
            if (PercentComplete != null)
            {
                PercentComplete.Invoke(this, new PercentCompletedEventHandlerArgs { Completed = progress, TaskName = text });
            }
        }
        #endregion
    }
}
