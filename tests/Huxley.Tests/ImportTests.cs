/*
 * Tests the import gateway directly, without a screen, for customers, accounts and items. The
 * Import helper builds the settings and maps each named field to the column at the same position.
 * It writes the file text and runs the import synchronously under a started tracker. Each test
 * then reopens the file to check which rows were saved and what the log recorded.
 */
using System.IO;
using System.Linq;
using System.Threading;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.ImportExport;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ImportTests
    {
        /// <summary>
        /// Field i is mapped to column i under a header of the same name, so the order of the
        /// fields must match the column order in the text.
        /// </summary>
        private static ImportExportSettings Import(OpenCompanyFile file, ImportExportSubTypes kind, ImportFileFormat format, string text, params string[] fields)
        {
            var session = file.Context();
            var settings = new ImportExportSettings
            {
                ImportFileName = Path.Combine(file.Folder, "Import.txt"),
                ImportLogFileName = Path.Combine(file.Folder, "Import.log"),
                ImportFileFormat = format,
                ImportFirstLineContent = ImportFirstLine.OutOrderHeader,
                ImportExportSubType = kind,
                ImportService = session.CreateService<IImportService>()
            };
            for (var i = 0; i < fields.Length; i++)
            {
                settings.ImportMappings.Add(new ImportPropertyMapping { Property = fields[i], Header = fields[i], ColumnIndex = i });
            }
            File.WriteAllText(settings.ImportFileName, text);
            var tracker = new ImportTracker();
            // The tracker is started before the gateway runs, with no owner and a fresh
            // cancellation source that is never cancelled. ImportEntities then completes within
            // this call.
            tracker.StartTracking(null, new CancellationTokenSource());
            new ImporterGateway((CompanyFileDatabase)file.Presenter.ActiveCompanyFile, session).ImportEntities(settings, tracker);
            Assert.Equal(ImportStatus.Completed, tracker.Status);
            // The tracker and the settings must report the same number of row results.
            Assert.Equal(settings.ImportResults.Count, tracker.ImportResults.Count);
            return settings;
        }

        [Fact]
        public void Customers_imported_from_a_tab_file_are_in_the_card_list_and_refused_lines_are_logged()
        {
            using (var file = new OpenCompanyFile())
            {
                // The first row is accepted. The second has an empty name, and the third repeats
                // card ID C001, so both are skipped.
                var settings = Import(file, ImportExportSubTypes.Customer, ImportFileFormat.Tab,
                    "Name\tCard ID\nHarbour Cafe\tC001\n\tC002\nDockside Deli\tC001\n", nameof(Card.Name), nameof(Card.CardID));
                Assert.Equal(1, settings.ImportRecordsWithoutError);
                Assert.Equal(2, settings.ImportRecordsSkipped);

                file.Reopen();
                var card = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Card>().Single();
                Assert.Equal(("Harbour Cafe", "C001", CardType.Customer), (card.Name, card.CardID, card.Type));
                var log = File.ReadAllText(settings.ImportLogFileName);
                Assert.Contains("2 records skipped.", log);
                Assert.Contains("Dockside Deli\tC001", log);
            }
        }

        [Fact]
        public void Accounts_and_items_take_their_fields_from_comma_separated_files_and_unknown_fields_stop_the_import()
        {
            using (var file = new OpenCompanyFile())
            {
                // The first row's quoted name keeps its comma, and its balance text with a dollar
                // sign is read as 250.50. The second row's balance cannot be read, so only one
                // account is saved.
                Import(file, ImportExportSubTypes.Account, ImportFileFormat.Csv,
                    "Account Number,Name,Opening Balance\n1-1100,\"Cash, at Bank\",$250.50\n1-1200,Petty Cash,lots\n", nameof(Account.AccountNumber), nameof(Account.Name), nameof(Account.OpeningBalance));
                Import(file, ImportExportSubTypes.Item, ImportFileFormat.Csv,
                    "Item Number,Name,Sold\nW1,Widget,Y\nW2,Gadget,N\n", nameof(Item.ItemNumber), nameof(Item.ItemName), nameof(Item.IsSold));
                // A Colour column maps to no item field, so the import yields a single validation
                // error and saves nothing.
                var refused = Import(file, ImportExportSubTypes.Item, ImportFileFormat.Csv, "Colour\nRed\n", "Colour");
                Assert.Equal(ImportResultType.ValidationError, refused.ImportResults.Single().Type);

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var account = database.Table<Account>().Single();
                // An account number written as 1-1100 gives an asset account whose stored number
                // is 1100.
                Assert.Equal((AccountType.Asset, "1100", "Cash, at Bank", 250.50m), (account.AccountType, account.AccountNumber, account.Name, account.OpeningBalance));
                Assert.Equal("Widget", database.Table<Item>().Single().ItemName);
            }
        }
    }
}
