/*
 * Tests the import/export screen for customer cards and the journal export reached from the
 * screens menu. Customer imports go through ImportCustomers, which fills the screen's settings and
 * auto-matches file headers to fields. The import then runs in the background, and the tests wait
 * on the returned tracker before reading results. The journal test drives the real form controls,
 * checking that only journals dated inside the typed range reach the XML file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.ImportExport;
using VALNEVIK.Huxley.Utilities;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ImportExportScreenTests
    {
        /// <summary>
        /// The settings read a comma-separated file whose first line is a header. Without
        /// AutoMatchImportMappings no column would be mapped to a card field.
        /// </summary>
        private static ImportExportController ImportCustomers(OpenCompanyFile file, string fileName)
        {
            var screen = file.Open<ImportExportController>(UIViewType.ImportExport, new EntityInfo(EditMode.New));
            screen.DataRecord.ImportType = ImportExportTypes.Card;
            screen.DataRecord.ImportSubType = ImportExportSubTypes.Customer;
            screen.DataRecord.ImportFileName = fileName;
            screen.DataRecord.ImportFileFormat = ImportExportFormat.Comma;
            screen.DataRecord.ImportFirstLineContent = ImportExportFirstLine.Header;
            screen.DataRecord.ImportLogFileName = Path.Combine(file.Folder, "importlog.txt");
            screen.AutoMatchImportMappings();
            return screen;
        }

        [Fact]
        public void Customers_exported_from_the_screen_are_imported_again_from_its_file()
        {
            using (var file = new OpenCompanyFile())
            {
                var cards = file.Context().CreateService<ICardService>();
                // The comma in the customer name makes the export quote that field. The supplier
                // card shows that only customers of the chosen subtype are exported.
                cards.InsertItem(new Card { Type = CardType.Customer, Name = "Harbour Cafe, Pier 3", CardID = "C001" });
                cards.InsertItem(new Card { Type = CardType.Supplier, Name = "Dockside Deli", CardID = "S001" });
                var export = file.Open<ImportExportController>(UIViewType.ImportExport, new EntityInfo(EditMode.New));
                export.DataRecord.ImportExportType = ImportExportTypes.Card;
                export.DataRecord.ImportExportSubType = ImportExportSubTypes.Customer;
                var fields = export.GetAvailableFieldsForExport();
                // The screen proposes a bare file name, and the test keeps that name but places it
                // in the company file folder.
                var exported = Path.Combine(file.Folder, export.DataRecord.FileName);
                export.DataRecord.FileName = exported;
                export.DataRecord.IsCommaDelimited = true;
                export.DataRecord.ExportFields.AddRange(fields.Where(f => f.ImportExportAttribute == ImportExportAttributeName.Card_CardID || f.ImportExportAttribute == ImportExportAttributeName.Card_Name));
                export.ExportFile();
                Assert.True(export.Success);
                Assert.Equal(new[] { "Card ID,Co./Last Name", "C001,\"Harbour Cafe, Pier 3\"" }, File.ReadAllLines(exported));
                file.Reopen();
                cards = file.Context().CreateService<ICardService>();
                // The exported customer is deleted so that importing the file creates it again
                // instead of meeting an existing card ID.
                cards.DeleteItem(cards.GetAllItems().Single(c => c.CardID == "C001").Id);

                var import = ImportCustomers(file, exported);
                var tracker = import.ImportFile();
                // ImportFile returns before the import finishes, so the status and log can only be
                // checked after waiting.
                tracker.WaitForImportToComplete();
                Assert.Equal(ImportStatus.Completed, tracker.Status);

                file.Reopen();
                var customer = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Card>().Single(c => c.Type == CardType.Customer);
                Assert.Equal(("Harbour Cafe, Pier 3", "C001"), (customer.Name, customer.CardID));
                Assert.StartsWith("1 records imported without errors.", File.ReadAllText(import.DataRecord.ImportLogFileName));
            }
        }

        [Fact]
        public void A_refused_row_is_logged_and_an_unmatched_name_is_reported_before_importing()
        {
            using (var file = new OpenCompanyFile())
            {
                var importFile = Path.Combine(file.Folder, "CUST.TXT");
                // Three data rows: C001 with a name is accepted, C002 has an empty name, and the
                // second C001 repeats an ID. That gives 1 imported and 2 skipped.
                File.WriteAllText(importFile, "Card ID,Co./Last Name\nC001,Harbour Cafe\nC002,\nC001,Dockside Deli\n");
                var screen = ImportCustomers(file, importFile);
                var tracker = screen.ImportFile();
                tracker.WaitForImportToComplete();
                Assert.Equal((1, 2), (screen.DataRecord.ImportRecordsWithoutError, screen.DataRecord.ImportRecordsSkipped));
                var log = File.ReadAllText(screen.DataRecord.ImportLogFileName);
                Assert.Contains("2 records skipped.", log);
                // The log repeats the refused rows as they appeared in the file.
                Assert.Contains("C001,Dockside Deli", log);

                File.WriteAllText(importFile, "Card ID,Surname\nC003,Harbour Cafe\n");
                file.Reopen();
                var unmatched = ImportCustomers(file, importFile);
                // The Surname header matches no field, so the required name field stays unmapped.
                // Validation reports one message with its matching code before any import runs.
                Assert.Equal(new[] { "Co./Last Name must be matched to a column of the import file." }, unmatched.ValidateImportMappings(out var codes));
                Assert.Equal(ValidationCodes.MappedPropertiesMustBeSet, codes.Single());
            }
        }

        [Fact]
        public void Send_to_cee_data_writes_the_journals_of_the_period_typed_on_the_screen()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var bank = db.Table<Account>().First(a => a.SubType == SubAccountType.Bank && !a.IsHeader).Id;
                var rent = db.Table<Account>().Single(a => a.Name == "Rent").Id;
                // Payments dated 40, 3 and 1 days ago. Only the last two fall inside a range
                // starting 7 days ago.
                foreach (var day in new[] { -40, -3, -1 })
                {
                    file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = bank, PaidAmount = 10m, DateOccurred = DateTime.Today.AddDays(day), Memo = "Rent", Lines = { new CashPaymentLine { AccountId = rent, Amount = 10m } } });
                }
                var screen = ScreenReachTests.FromScreensMenu(file, UIViewType.ImportExport);
                var exported = Path.Combine(file.Folder, "CeeData.xml");
                ViewFieldsTests.Field(screen, null, "File Name").Text = exported;
                var from = (DateTimePicker)ViewFieldsTests.Field(screen, "Journal Criteria", "From Date");
                var to = (DateTimePicker)ViewFieldsTests.Field(screen, "Journal Criteria", "To Date");
                // Both date pickers start unchecked and must be ticked, or the range is not
                // applied.
                Assert.False(from.Checked || to.Checked);
                ViewFieldsTests.Tick(from);
                ViewFieldsTests.Tick(to);
                // Only the start date is changed. The end date keeps the value the picker had when
                // ticked.
                from.Value = DateTime.Today.AddDays(-7);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(screen, "Journal Criteria", "Source Journal"), "CashDisbursements");
                ViewJoinTests.Press(screen, "Send To Cee Data");

                var dates = XDocument.Load(exported).Root.Elements("Transaction").Select(t => t.Attribute("Date").Value).Distinct();
                // Distinct is needed because each payment can write several Transaction elements
                // with the same date. The expected list holds only the 3- and 1-day-old dates.
                Assert.Equal(new[] { -3, -1 }.Select(d => DateTime.Today.AddDays(d).ToString("yyyy-MM-dd")), dates);
            }
        }
    }
}
