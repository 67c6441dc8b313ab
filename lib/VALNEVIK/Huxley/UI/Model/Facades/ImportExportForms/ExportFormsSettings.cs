using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService;
using VALNEVIK.Huxley.UI.Model.Facades.CustomForms;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms
{
    /// <summary>The export forms wizard's choices: the kinds of form ticked, the forms picked, the folder, and what the export did.</summary>
    public class ExportFormsSettings
    {
        public IList<UIFormCategory> FormCategories { get; set; }
        public IList<UICustomFormSummary> AllForms { get; set; }
        public IList<UICustomFormSummary> SelectedForms { get; set; } = new List<UICustomFormSummary>();
        public string FolderPath { get; set; }
        public string LogFileName { get; set; }
        public IList<ImportExportFormResult> ExportResults { get; set; }
    }
}
