/*
 * Tests the form-template export and import screens against a temporary company file. Templates
 * are written to a folder as one .frm file per form. Export honours both the picked forms and the
 * ticked form categories, and import checks for duplicates before adding forms back into the file.
 */
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.ImportExportForms;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ImportExportFormsTests
    {
        /// <summary>
        /// The view type is looked up as the single one whose controller type is T. Single throws
        /// if no view, or more than one, maps to T.
        /// </summary>
        private static T Start<T>(OpenCompanyFile file) where T : class, IController
        {
            return file.Open<T>(UIViewPresenter.ViewTypes.Single(v => UIViewPresenter.GetControllerType(v) == typeof(T)), new EntityInfo(EditMode.Edit));
        }

        [Fact]
        public void Picked_form_templates_of_ticked_kinds_are_exported_and_imported_into_another_file()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<CustomForm>().Add(new CustomForm { Id = 1, Name = "Service invoice", Description = "Service invoice", FormCategory = FormCategories.Invoice, Template = "<form/>" });
                database.Table<CustomForm>().Add(new CustomForm { Id = 2, Name = "Plain cheque", Description = "Plain cheque", FormCategory = FormCategories.Cheque, Template = "<form/>" });
                database.Save();
                var folder = Path.Combine(file.Folder, "Forms");

                var export = Start<ExportFormsController>(file);
                export.DataRecord.FolderPath = folder;
                foreach (var form in export.DataRecord.AllForms)
                {
                    export.DataRecord.SelectedForms.Add(form);
                }
                // Every form is picked, but unticking the cheque category keeps the cheque
                // template out of the export. Only the invoice template is written.
                export.DataRecord.FormCategories.Single(c => c.Category == FormCategories.Cheque).Checked = false;
                export.StartProcess();
                Assert.Equal(new[] { "Service invoice.frm" }, Directory.GetFiles(folder, "*.frm").Select(Path.GetFileName));

                var import = Start<ImportFormsController>(file);
                import.DataRecord.FolderPath = folder;
                Assert.True(import.CanImport());
                import.StartProcess();
                // The only exported form is still in the file, so its import counts as a failed
                // duplicate.
                Assert.False(import.DataRecord.BusinessObject.ImportResults.Single().Succeeded);

                // Row 0 is the invoice template added first. With it gone, a second import of the
                // same folder adds it back next to the untouched cheque template.
                database.Table<CustomForm>().RemoveAt(0);
                database.Save();
                import.StartProcess();
                file.Reopen();
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<CustomForm>();
                Assert.Equal(new[] { "Plain cheque", "Service invoice" }, stored.Select(f => f.Name).OrderBy(n => n));
                Assert.Contains("Service invoice", File.ReadAllText(Path.Combine(folder, "FormsLog.txt")));
            }
        }

        [Fact]
        public void Forms_can_be_imported_only_from_a_folder_holding_form_files()
        {
            using (var file = new OpenCompanyFile())
            {
                var import = Start<ImportFormsController>(file);
                // Duplicates are detected by form description unless the screen is told otherwise.
                Assert.Equal(DuplicateCheckMode.Description, import.DataRecord.ImportDuplicateCheckMode);
                import.DataRecord.FolderPath = Path.Combine(file.Folder, "Missing");
                Assert.False(import.CanImport());
                import.DataRecord.FolderPath = file.Folder;
                // A folder that exists but holds no .frm files is refused, just as a missing
                // folder is.
                Assert.False(import.CanImport());
            }
        }
    }
}
