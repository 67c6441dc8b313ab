/*
 * Writes each selected custom form to its own indented JSON file named after the form, and reads
 * every form file of a folder back into the database with a fresh id. Both runs raise a progress
 * event after every form. Both end by replacing the folder's log with one line per form. Import
 * saves the database once, after all files are added, and its duplicate test also sees forms added
 * earlier in the same run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Exports the company file's customised form templates, one file each (its name, description,
    /// kind and layout), to a folder, and imports such files back; each run writes a log in the folder.
    /// </summary>
    public class ImportExportFormsService : IImportExportFormsService
    {
        private const string FormFilePattern = "*.frm";
        private readonly CompanyFileDatabase _database;

        public ImportExportFormsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public string DefaultFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Huxley", "Forms");

        public string LogFileName => "FormsLog.txt";

        public event EventHandler<ImportExportFormsProgressEventArgs> ImportExportFormProgress;

        public IList<ImportExportFormResult> ExportCustomForms(int[] formDefinitionIds, string folderPath)
        {
            // Creates the folder and any missing parents; a folder that already exists is left as
            // it is, so export can write into it.
            Directory.CreateDirectory(folderPath);
            var results = new List<ImportExportFormResult>();
            // Ids with no matching form are passed over, so the results can hold fewer entries
            // than the ids given.
            foreach (var form in _database.Table<CustomForm>().Where(f => formDefinitionIds.Contains(f.Id)))
            {
                // Removes every character not allowed in a file name, e.g. "Invoice/Service"
                // becomes "InvoiceService"; the result's FormName keeps the original name.
                var name = string.Concat(form.Name.Split(Path.GetInvalidFileNameChars()));
                File.WriteAllText(Path.Combine(folderPath, name + ".frm"), JsonConvert.SerializeObject(form, Formatting.Indented));
                results.Add(new ImportExportFormResult { FormName = form.Name, Succeeded = true, Message = "Exported" });
                Progress("Exporting " + form.Name, results.Count, formDefinitionIds.Length);
            }
            WriteLog(folderPath, "Export", results);
            return results;
        }

        public IEnumerable<string> GetCustomFormFiles(string folderPath)
        {
            return Directory.Exists(folderPath) ? Directory.GetFiles(folderPath, FormFilePattern) : new string[0];
        }

        public IList<ImportExportFormResult> ImportCustomForms(string folderPath, DuplicateCheckMode duplicateCheckMode)
        {
            var files = GetCustomFormFiles(folderPath).ToList();
            var forms = _database.Table<CustomForm>();
            var results = new List<ImportExportFormResult>();
            foreach (var file in files)
            {
                var form = JsonConvert.DeserializeObject<CustomForm>(File.ReadAllText(file));
                // A file is skipped only in Description mode, when a form of the same category
                // already has the same description ignoring case; in any other mode every file is
                // added.
                var duplicate = duplicateCheckMode == DuplicateCheckMode.Description
                    && forms.Any(f => f.FormCategory == form.FormCategory && string.Equals(f.Description, form.Description, StringComparison.OrdinalIgnoreCase));
                if (!duplicate)
                {
                    // The new id is one past the highest, e.g. ids 1, 2 and 5 give 6, and the next
                    // file gets 7 because the added form is now counted; an empty table starts at
                    // 1.
                    form.Id = forms.Count == 0 ? 1 : forms.Max(f => f.Id) + 1;
                    forms.Add(form);
                }
                results.Add(new ImportExportFormResult { FormName = form.Name, Succeeded = !duplicate, Message = duplicate ? "A form with this description is already in the file" : "Imported" });
                Progress("Importing " + form.Name, results.Count, files.Count);
            }
            _database.Save();
            WriteLog(folderPath, "Import", results);
            return results;
        }

        private void Progress(string text, int done, int total)
        {
            // Percent done as a decimal, e.g. 3 of 8 gives 37.5; both callers call it only after
            // adding a result, with the planned count as total.
            ImportExportFormProgress?.Invoke(this, new ImportExportFormsProgressEventArgs(text, done * 100m / total));
        }

        private void WriteLog(string folderPath, string action, IEnumerable<ImportExportFormResult> results)
        {
            // Replaces any earlier log. The first line holds the action and the local time in
            // short general format; then each result gives its form name and message,
            // tab-separated.
            File.WriteAllLines(Path.Combine(folderPath, LogFileName),
                new[] { action + " " + DateTime.Now.ToString("g") }.Concat(results.Select(r => r.FormName + "\t" + r.Message)));
        }
    }
}
