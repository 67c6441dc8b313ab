using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.InTray;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Purchases and inventory jobs (issue 36) run from the program's screens and buttons on a new company file, read back after reopening.</summary>
    [Collection("Company file")]
    public class PurchasesInventoryTests
    {
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        private static DataGridView Grid(GenericView view) => view.Controls.OfType<DataGridView>().Single();

        /// <summary>A new company file with two stock items (Widget, Gadget) held on its Inventory account.</summary>
        private static OpenCompanyFile WithItems()
        {
            var file = LedgerBankingJobsTests.NewFile();
            var inventory = Database(file).Table<Account>().Single(a => a.Name == "Inventory").Id;
            Database(file).Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsBought = true, IsInventory = true, InventoriedAcctId = inventory });
            Database(file).Table<Item>().Add(new Item { Id = 2, ItemNumber = "G1", ItemName = "Gadget", IsBought = true, IsInventory = true, InventoriedAcctId = inventory });
            Database(file).Save();
            return file;
        }

        /// <summary>Opens the screen from its button on that tab of the Command Centre.</summary>
        private static GenericView FromCommandCentre(OpenCompanyFile file, CommandCentreTabType tab, UIViewType viewType)
        {
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, tab));
            Buttons(ViewFieldsTests.All(View(file, UIViewType.CommandCentre)).OfType<TabControl>().Single().SelectedTab).Single(b => b.Name == viewType.ToString()).PerformClick();
            return View(file, viewType);
        }

        /// <summary>The cell of a drop-down column is set to the choice that ends with the text, as the user picks it.</summary>
        private static void Choose(DataGridViewCell cell, string text)
        {
            cell.Value = ((DataGridViewComboBoxCell)cell).Items.Cast<string>().First(c => c.EndsWith(text));
        }

        /// <summary>The text typed into the cell of the grid's row and column.</summary>
        private static void Type(DataGridView grid, int row, string column, string text)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        [Fact]
        public void An_inventory_adjustment_of_two_lines_is_recorded_against_the_account_chosen_on_each()
        {
            using (var file = WithItems())
            {
                var adjustment = FromCommandCentre(file, CommandCentreTabType.Inventory, UIViewType.InventoryAdjustment);
                var grid = Grid(adjustment);
                foreach (var (row, item, units, cost, account) in new[] { (0, "Widget", "5", "2", "Subcontractors"), (1, "Gadget", "3", "4", "Office Supplies") })
                {
                    Press(adjustment, "Add Line");
                    Choose(grid.Rows[row].Cells["ItemId"], item);
                    Type(grid, row, "UnitCount", units);
                    Type(grid, row, "UnitCost", cost);
                    Choose(grid.Rows[row].Cells["AccountId"], account);
                }
                Press(adjustment, "Record");

                file.Reopen();
                var accounts = Database(file).Table<Account>();
                var lines = Database(file).Table<InventoryAdjustment>().Single().Lines;
                Assert.Equal(new[] { "Subcontractors", "Office Supplies" }, lines.Select(l => accounts.Single(a => a.Id == l.AccountId).Name));
                Assert.Equal(new[] { 5d, 3d }, Database(file).Table<ItemMovement>().OrderBy(m => m.ItemId).Select(m => m.Quantity));
                Assert.Equal(22m, accounts.Single(a => a.Name == "Inventory").CurrentBalance);
            }
        }

        [Fact]
        public void The_in_tray_tile_counts_the_documents_added_to_the_in_tray()
        {
            using (var file = Start())
            {
                var receipt = Path.Combine(file.Folder, "Receipt.pdf");
                var scan = Path.Combine(file.Folder, "Scan.png");
                File.WriteAllBytes(receipt, new byte[] { 1, 2, 3 });
                File.WriteAllBytes(scan, new byte[] { 4 });
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                inTray.AddInTrayDocuments(receipt, scan);
                WaitFor(() => ((InTrayController)inTray.Controller).DataListAdditions.Count == 0);

                file.Reopen();
                file.Window.ShowCommandCentre();
                var tile = Descendants(View(file, UIViewType.CommandCentre)).OfType<Label>().Single(l => l.Text.StartsWith("In Tray documents"));
                WaitFor(() => !tile.Text.EndsWith("..."));
                Assert.Equal("In Tray documents: 2", tile.Text);
            }
        }
    }
}
