/*
 * Drives the Command Centre and the screens menu on company files and checks what each action
 * opens or shows. One test checks the report window and its settings, one the text of the tiles,
 * one the order of rows in the items register, and one the address passed to the browser. Press,
 * View and the other unqualified helpers come in through the static import of ViewJoinTests. Most
 * tests start from LedgerBankingJobsTests.NewFile, so they rely on the accounts it sets up.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The Command Centre's report links, as the program opens it on a new company file.</summary>
    [Collection("Company file")]
    public class CommandCentreReportTests
    {
        [Fact]
        public void The_reconciliation_report_opens_on_the_first_bank_account_and_closes()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                file.Window.ShowCommandCentre();
                Press(View(file, UIViewType.CommandCentre), "View Reconciliation Report");
                // Single also shows that the link opened exactly one report window.
                var window = ReportWindowFactory.OpenWindows.Single();
                // The first text box of the window lists the report's settings, and the account
                // chosen must be asset account 1110.
                Assert.Contains("Accounts = " + LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), ((TextBox)window.Controls[0]).Lines);
                window.Close();
                // Closing the window removes it from OpenWindows.
                Assert.Empty(ReportWindowFactory.OpenWindows);
            }
        }

        [Fact]
        public void The_command_centre_opened_from_the_screens_menu_counts_its_tiles()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Every label on the Command Centre opened from the screens menu is taken as a
                // tile.
                var tiles = ViewFieldsTests.All(ScreenReachTests.FromScreensMenu(file, UIViewType.CommandCentre)).OfType<Label>().ToList();
                // Tiles show text ending in "..." while they count, so the test waits until none
                // do.
                WaitFor(() => tiles.All(t => !t.Text.EndsWith("...")));
                // A new file has no overdue invoices, no overdue bills and no In Tray documents.
                Assert.Equal(new[] { "Overdue invoices: none", "Overdue bills: none", "In Tray documents: none" }, tiles.Select(t => t.Text));
            }
        }

        [Fact]
        public void An_inventory_adjustment_is_listed_in_the_items_register_after_the_stock_moved_before_it_that_day()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6200", Name = "Stock adjustments" });
                database.Table<Location>().Add(new Location { Id = 1, Identifier = "MAIN", Name = "Main store", IsPrimary = true });
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsInventory = true, InventoriedAcctId = 1 });
                // The purchase brings in 10 and the sale takes out 2, leaving 8 on hand, so
                // counting 7 below gives a difference of one.
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Reference = "PURCHASE 00000001", Quantity = 10, Amount = 20 });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 2, ItemId = 1, Date = DateTime.Today, Reference = "SALE 00000001", Quantity = -2, Amount = -4 });
                database.Save();
                var count = ScreenReachTests.FromScreensMenu(file, UIViewType.CountInventory);
                // Widget is the only item marked as inventory, so the count screen has exactly one
                // row.
                WaitFor(() => Rows(count).Count == 1);
                ((UICountInventory)Rows(count)[0]).Counted = 7;
                // The account cell is found by the grid column named after
                // InventoryAdjustmentAccountId.
                var account = (DataGridViewComboBoxCell)count.Controls.OfType<DataGridView>().Single().Rows[0].Cells[nameof(UICountInventory.InventoryAdjustmentAccountId)];
                // The combo box holds display strings, so the expense account is picked by the
                // text it ends with.
                account.Value = account.Items.Cast<string>().Single(c => c.EndsWith("Stock adjustments"));
                Press(count, "Adjust Inventory");
                // Adjust Inventory opens the adjustment screen; pressing Record there stores the
                // adjustment.
                Press(View(file, UIViewType.InventoryAdjustment), "Record");

                file.Reopen();
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.ItemsRegister);
                // The register shows the two movements plus the new adjustment.
                WaitFor(() => Rows(register).Count == 3);
                // The adjustment is listed after both same-day movements, and its reference is the
                // EventId of the stored adjustment.
                Assert.Equal(new[] { "PURCHASE 00000001", "SALE 00000001", database.Table<InventoryAdjustment>().Single().EventId }, Rows(register).Cast<UIItemRegisterSummary>().Select(r => r.Reference));
            }
        }

        [Fact]
        public void The_reorder_report_opens_the_files_page_of_the_online_reports_in_the_browser()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                file.Window.ShowCommandCentre();
                var context = View(file, UIViewType.CommandCentre).Controller.Context;
                // The expected address is the configured report URL, followed by a "#/" route of
                // region, data file GUID and "reorder".
                var page = System.Configuration.ConfigurationManager.AppSettings["ValnevikReportUrl"] + "#/" + context.ComplianceRegion + "/" + context.CompanyLicence.DataFileGuid + "/reorder";
                // The address passed to the browser must end with that page.
                Assert.EndsWith(page, ElectronicPaymentsTests.Browsed(file, page, () => Press(View(file, UIViewType.CommandCentre), "Launch Reorder Report")));
            }
        }
    }
}
