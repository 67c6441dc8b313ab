/*
 * Jobs on cards, inventory, backup, sending to the accountant and data import and export are run
 * through the program's screens on files opened by OpenCompanyFile. Records are added straight
 * into the file's tables and saved before any screen is shown. Shown is the common setup: it makes
 * any message box fail the test, shows the main window and returns the database so that rows can
 * be added. Import and Export drive the import and export screen and are used in pairs across two
 * open files, one writing a comma-separated file and the other reading it. Most tests reopen a
 * file before the final asserts, so they read what was stored.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.ImportExport;
using VALNEVIK.Huxley.UI.Controllers.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.ImportExport;
using VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.SendToAccountant;
using VALNEVIK.Huxley.Utilities;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Jobs on cards, inventory and data in and out, each run from the program's own screens and buttons.</summary>
    [Collection("Company file")]
    public class CardsInventoryDataJobsTests
    {
        /// <summary>The main window shown over the file, any message failing the test; answers the file's store.</summary>
        private static CompanyFileDatabase Shown(OpenCompanyFile file)
        {
            // Any message box raised during these steps fails the test.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            // The active company file is returned as the database so that tests can write its
            // tables directly.
            return (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
        }

        [Fact]
        public void A_customers_aged_analysis_lists_what_it_owes_from_its_card()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", CompanyName = "Harbour Cafe" });
                // The sale is invoiced at 110 with 10 paid, so the analysis should show 100 due.
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, DueDate = DateTime.Today, TotalAmount = 110m, AmountPaid = 10m });
                database.Save();
                // Card 1 is opened straight into edit mode as a customer, without going through
                // the card list.
                file.Presenter.ShowUIView(UIViewType.Card, new EntityInfo(null, 1, EditMode.Edit, CardType.Customer));

                Press(View(file, UIViewType.Card), "Launch Aged Analysis");
                var analysis = View(file, UIViewType.ReceivableAnalysis);
                // The analysis fills in after it opens, and the wait ends once any row appears.
                WaitFor(() => Rows(analysis).Count > 0);
                // Single also checks that the one sale is the only line.
                var row = Rows(analysis).Cast<UIAgedTransactionItem>().Single();
                Assert.Equal("00000001", row.Number);
                Assert.Equal(100m, row.BalanceDue);
            }
        }

        [Fact]
        public void The_command_centres_inventory_tab_opens_the_items_register()
        {
            using (var file = new OpenCompanyFile())
            {
                Shown(file);
                // The command centre takes its tab and its helper objects in the EntityInfo, and
                // Inventory picks the tab with the ItemsRegister button.
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.Inventory, new DateTimeProvider(), new ReportFactoryWrapper(), new BrowserUtility()));
                // Controls.Find with true searches nested controls as well, so the button is found
                // by name anywhere in the view.
                View(file, UIViewType.CommandCentre).Controls.Find("ItemsRegister", true).OfType<System.Windows.Forms.Button>().Single().PerformClick();
                // The register screen is recognised by the type of its controller.
                Assert.IsType<ItemsRegisterController>(View(file, UIViewType.ItemsRegister).Controller);
            }
        }

        [Fact]
        public void Counted_quantities_at_each_location_become_an_inventory_adjustment()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6200", Name = "Stock adjustments" });
                database.Table<Location>().Add(new Location { Id = 1, Identifier = "MAIN", Name = "Main store", IsPrimary = true });
                database.Table<Location>().Add(new Location { Id = 2, Identifier = "BACK", Name = "Back room" });
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsInventory = true, InventoriedAcctId = 1 });
                // Movement 1 has no location and movement 2 is at location 2; ordered by
                // LocationId, the count rows are expected to show 10 and then 6 on hand.
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Quantity = 10, Amount = 20 });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 2, ItemId = 1, LocationId = 2, Date = DateTime.Today, Quantity = 6, Amount = 12 });
                database.Save();
                file.Presenter.ShowUIView(UIViewType.CountInventory, EntityInfo.Empty);
                var count = View(file, UIViewType.CountInventory);
                WaitFor(() => Rows(count).Count == 2);
                var rows = Rows(count).Cast<UICountInventory>().OrderBy(r => r.LocationId).ToList();
                Assert.Equal(new[] { 10d, 6d }, rows.Select(r => r.OnHand));

                // Counting 8 where 10 are on hand gives the -2 checked below, while 6 against 6
                // gives nothing, so the adjustment has a single line.
                rows[0].Counted = 8;
                // The grid row bound to that record is found so that its adjustment account cell
                // can be set.
                var row = count.Controls.OfType<System.Windows.Forms.DataGridView>().Single().Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => r.DataBoundItem == rows[0]);
                var account = (System.Windows.Forms.DataGridViewComboBoxCell)row.Cells[nameof(UICountInventory.InventoryAdjustmentAccountId)];
                // The account cell offers text choices, and the one ending in the account's name
                // is picked whatever comes before it.
                account.Value = account.Items.Cast<string>().Single(c => c.EndsWith("Stock adjustments"));
                rows[1].Counted = 6;
                Press(count, "Adjust Inventory");
                var adjustment = View(file, UIViewType.InventoryAdjustment);
                // -2 is 8 counted less 10 on hand.
                Assert.Equal(-2m, ((UIInventoryAdjustmentEvent)adjustment.DataRecord).Lines.Single().UnitCount);
                Press(adjustment, "Record");

                file.Reopen();
                file.Presenter.ShowUIView(UIViewType.CountInventory, EntityInfo.Empty);
                count = View(file, UIViewType.CountInventory);
                WaitFor(() => Rows(count).Count == 2);
                // After reopening, the first location holds 8 and the second still holds 6.
                Assert.Equal(new[] { 8d, 6d }, Rows(count).Cast<UICountInventory>().OrderBy(r => r.LocationId).Select(r => r.OnHand));
                // The adjustment's one line carries account 2, the account picked in the cell.
                Assert.Equal(2, database.Table<InventoryAdjustment>().Single().Lines.Single().AccountId);
            }
        }

        /// <summary>
        /// Clicks the item with exactly this text in the main menu's first drop-down; the text
        /// includes the &amp; access-key marker, as in "&amp;Back Up...".
        /// </summary>
        private static void Choose(OpenCompanyFile file, string menuItem)
        {
            ((System.Windows.Forms.ToolStripMenuItem)file.Window.MainMenuStrip.Items[0]).DropDownItems.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == menuItem).PerformClick();
        }

        /// <summary>
        /// The field is found by control name, searching nested controls, and exactly one control
        /// must match.
        /// </summary>
        private static void Enter(GenericView view, string field, string text)
        {
            view.Controls.Find(field, true).Single().Text = text;
        }

        [Fact]
        public void A_backup_made_from_the_file_menu_is_restored_from_it_with_its_cards_and_a_file_not_backed_up_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                // Messages are recorded rather than failing the test, since backup and restore
                // report their outcomes through message boxes.
                var alert = new PresenterTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", CompanyName = "Harbour Cafe" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Supplier, CardID = "S1", CompanyName = "Dockside Supplies" });
                database.Save();
                Choose(file, "&Back Up...");
                var backup = View(file, UIViewType.BackupRestore);
                Enter(backup, "Back up to folder", System.IO.Path.Combine(file.Folder, "Backups"));
                Press(backup, "Back Up");
                // The backup's path is read from the one message, after its fixed prefix.
                var zip = alert.Messages.Single().Substring("Backed up to ".Length);

                file.Reopen();
                // The folder typed on the backup screen is kept in the company settings and
                // survives reopening.
                Assert.Equal(System.IO.Path.Combine(file.Folder, "Backups"), file.Context().CompanySettings.BackupDirName);
                Choose(file, "&Restore...");
                var restore = View(file, UIViewType.Restore);
                var target = System.IO.Path.Combine(file.Folder, "Restored", "Company.myox");
                // The company file itself is offered as the backup first; it is refused with a
                // message and nothing is written to the target.
                Enter(restore, "Backup file", file.Path);
                Enter(restore, "Restore as company file", target);
                Press(restore, "Restore");
                Assert.Contains("is no backup", alert.Messages.Last());
                Assert.False(System.IO.File.Exists(target));
                Enter(restore, "Backup file", zip);
                Press(restore, "Restore");

                // The other screens are closed before the restored file becomes the active one.
                file.Presenter.CloseAllFormsExcept();
                file.Presenter.SetActiveCompanyFile(CompanyFileDatabase.Open(target));
                // Both cards, a customer and a supplier, came through the restore.
                Assert.Equal(new[] { "Dockside Supplies", "Harbour Cafe" }, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Card>().Select(c => c.CompanyName).OrderBy(n => n));
            }
        }

        [Fact]
        public void A_file_sent_to_the_accountant_is_packed_where_the_screen_keeps_it_and_kept_by_the_portal()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new PresenterTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                // The online folder is set to a fresh temporary folder, and the value of the
                // assignment is kept as the place to look for the portal's copy.
                var portal = VALNEVIK.Huxley.Utilities.Online.OnlineServerFolder.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "huxley-online-" + Guid.NewGuid().ToString("N"));
                file.Presenter.ShowUIView(UIViewType.SendToAccountant, new EntityInfo(EditMode.Edit));
                var send = View(file, UIViewType.SendToAccountant);
                var settings = (UISendToAccountantSettings)send.DataRecord;
                settings.Action = SendToAccountantAction.Email;
                // A unique name keeps this zip from clashing with others in the shared temporary
                // folder.
                settings.MyeFileName = "Send-" + Guid.NewGuid().ToString("N");
                // The packed file is expected in the temporary folder under that name with .zip
                // added.
                var zip = System.IO.Path.Combine(System.IO.Path.GetTempPath(), settings.MyeFileName + ".zip");
                Press(send, "Send");
                // Sending raises no message box.
                Assert.Empty(alert.Messages);
                // The zip in the temporary folder is deleted, and the assert below looks for the
                // portal's copy under the same file name.
                System.IO.File.Delete(zip);

                file.Reopen();
                var entity = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().AOEntityId;
                // The portal keeps the file under AccountantPortal, then the company's AOEntityId,
                // then a folder named 0.
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(portal, "AccountantPortal", entity, "0", System.IO.Path.GetFileName(zip))));
            }
        }

        private static GenericView ImportExportScreen(OpenCompanyFile file)
        {
            // A new screen is opened on each call, and Export and Import close it when they are
            // done.
            file.Presenter.ShowUIView(UIViewType.ImportExport, new EntityInfo(EditMode.New));
            return View(file, UIViewType.ImportExport);
        }

        /// <summary>Exports every field of the kind of record from the import and export screen into a comma-separated file with headings.</summary>
        private static void Export(OpenCompanyFile file, ImportExportTypes type, ImportExportSubTypes subType, string path)
        {
            var screen = ImportExportScreen(file);
            var settings = (UIImportExportSettings)screen.DataRecord;
            settings.ImportExportType = type;
            settings.ImportExportSubType = subType;
            // Every field is matched for export before the output settings are filled in.
            Press(screen, "Match All Export Fields");
            settings.FileName = path;
            settings.IsCommaDelimited = true;
            settings.IsFirstLineHeader = true;
            Press(screen, "Export File");
            // The screen is closed with ConfirmOnClose off, so the next call opens a new one.
            screen.ConfirmOnClose = false;
            screen.Close();
        }

        /// <summary>Imports the comma-separated file with headings from the import and export screen, its columns matched by name; answers the import log.</summary>
        private static string Import(OpenCompanyFile file, ImportExportTypes type, ImportExportSubTypes subType, string path)
        {
            var screen = ImportExportScreen(file);
            var settings = (UIImportExportSettings)screen.DataRecord;
            settings.ImportType = type;
            settings.ImportSubType = subType;
            settings.ImportFileName = path;
            settings.ImportFileFormat = ImportExportFormat.Comma;
            settings.ImportFirstLineContent = ImportExportFirstLine.Header;
            // The log sits beside the file being read, and its text is what the method returns.
            settings.ImportLogFileName = path + ".log";
            // Columns are matched to fields by the headings on the file's first line.
            Press(screen, "Auto Match Import Mappings");
            Press(screen, "Import File Async");
            // The import's task ends after it writes the log.
            var done = false;
            Exception failure = null;
            ((ImportExportController)screen.Controller).OnImportCompleted(() => done = true, e => { failure = e; return true; });
            // Waits at most 12 times, and each wait and the loop itself stop as soon as done is
            // set.
            for (var i = 0; i < 12 && !done; i++)
            {
                WaitFor(() => done);
            }
            Assert.True(done);
            // An exception reported by the import fails the test here.
            Assert.Null(failure);
            screen.ConfirmOnClose = false;
            screen.Close();
            // The log is read from the name kept in the settings.
            return System.IO.File.ReadAllText(settings.ImportLogFileName);
        }

        [Fact]
        public void Cards_exported_with_their_organisation_names_import_into_another_file()
        {
            using (var file = new OpenCompanyFile())
            using (var other = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", CompanyName = "Harbour Cafe" });
                // The second card is an individual named by Name and Name2, with no company name.
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", IsIndividual = true, Name = "Quay", Name2 = "Ann" });
                database.Save();
                var path = System.IO.Path.Combine(file.Folder, "customers.txt");
                Export(file, ImportExportTypes.Card, ImportExportSubTypes.Customer, path);
                // The exported line has the card ID followed by the company name.
                Assert.Contains("C1,Harbour Cafe,", System.IO.File.ReadAllText(path));

                Shown(other);
                // The log of the second file's import opens with the count of records brought in.
                Assert.StartsWith("2 records imported without errors.", Import(other, ImportExportTypes.Card, ImportExportSubTypes.Customer, path));
                other.Reopen();
                var cards = ((CompanyFileDatabase)other.Presenter.ActiveCompanyFile).Table<Card>().OrderBy(c => c.CardID).ToList();
                // The individual comes back named "Quay, Ann" from its two name parts.
                Assert.Equal(new[] { "Harbour Cafe", "Quay, Ann" }, cards.Select(c => ((ICardSummary)c).CardName));
            }
        }

        [Fact]
        public void Items_and_accounts_exported_import_into_another_file_and_an_account_number_already_there_is_refused()
        {
            using (var file = new OpenCompanyFile())
            using (var other = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsSold = true });
                database.Table<Item>().Add(new Item { Id = 2, ItemNumber = "G1", ItemName = "Gadget", IsBought = true });
                database.Save();
                var items = System.IO.Path.Combine(file.Folder, "items.txt");
                var accounts = System.IO.Path.Combine(file.Folder, "accounts.txt");
                Export(file, ImportExportTypes.Item, ImportExportSubTypes.Item, items);
                Export(file, ImportExportTypes.Account, ImportExportSubTypes.Account, accounts);

                var otherDatabase = Shown(other);
                // The second file already has account 4100, named Income, so the exported Sales
                // account with that number is skipped, which leaves Income and Inventory.
                otherDatabase.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Income" });
                otherDatabase.Save();
                Assert.StartsWith("2 records imported without errors.", Import(other, ImportExportTypes.Item, ImportExportSubTypes.Item, items));
                var log = Import(other, ImportExportTypes.Account, ImportExportSubTypes.Account, accounts);
                // Of the two accounts, one is imported and one skipped.
                Assert.StartsWith("1 records imported without errors.", log);
                Assert.Contains("1 records skipped.", log);
                other.Reopen();
                otherDatabase = (CompanyFileDatabase)other.Presenter.ActiveCompanyFile;
                Assert.Equal(new[] { "Gadget", "Widget" }, otherDatabase.Table<Item>().Select(i => i.ItemName).OrderBy(n => n));
                Assert.Equal(new[] { "Income", "Inventory" }, otherDatabase.Table<Account>().Select(a => a.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void Form_templates_chosen_on_the_export_forms_screen_import_into_another_file()
        {
            using (var file = new OpenCompanyFile())
            using (var other = new OpenCompanyFile())
            {
                var database = Shown(file);
                // There are two invoice forms and one cheque, and Old invoice is left out of the
                // export.
                database.Table<CustomForm>().Add(new CustomForm { Id = 1, Name = "Service invoice", Description = "Service invoice", FormCategory = FormCategories.Invoice, Template = "<form/>" });
                database.Table<CustomForm>().Add(new CustomForm { Id = 2, Name = "Plain cheque", Description = "Plain cheque", FormCategory = FormCategories.Cheque, Template = "<form/>" });
                database.Table<CustomForm>().Add(new CustomForm { Id = 3, Name = "Old invoice", Description = "Old invoice", FormCategory = FormCategories.Invoice, Template = "<form/>" });
                database.Save();
                var folder = System.IO.Path.Combine(file.Folder, "Forms");
                file.Presenter.ShowUIView(UIViewType.ExportForms, new EntityInfo(EditMode.Edit));
                var export = View(file, UIViewType.ExportForms);
                ((UIExportFormsSettings)export.DataRecord).FolderPath = folder;
                var grid = export.Controls.OfType<System.Windows.Forms.DataGridView>().Single();
                // The grid's selection is cleared, so only the rows chosen below are exported.
                grid.ClearSelection();
                foreach (var row in grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Where(r => (string)r.Cells["Name"].Value != "Old invoice"))
                {
                    row.Cells["Name"].Selected = true;
                }
                Press(export, "Export Forms");
                // One .frm file is written for each selected form.
                Assert.Equal(2, System.IO.Directory.GetFiles(folder, "*.frm").Length);

                Shown(other);
                other.Presenter.ShowUIView(UIViewType.ImportForms, new EntityInfo(EditMode.Edit));
                var import = View(other, UIViewType.ImportForms);
                ((UIImportFormsSettings)import.DataRecord).FolderPath = folder;
                Press(import, "Import Forms");
                other.Reopen();
                Assert.Equal(new[] { "Plain cheque", "Service invoice" }, ((CompanyFileDatabase)other.Presenter.ActiveCompanyFile).Table<CustomForm>().Select(f => f.Name).OrderBy(n => n));
            }
        }
    }
}
