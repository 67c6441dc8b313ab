using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms
{
    /// <summary>The import forms wizard's choices: the folder, how duplicates are told, and what the import did.</summary>
    public class ImportFormsSettings
    {
        public string FolderPath { get; set; }
        public string LogFileName { get; set; }
        public DuplicateCheckMode ImportDuplicateCheckMode { get; set; }
        public IList<ImportExportFormResult> ImportResults { get; set; }
    }
}
