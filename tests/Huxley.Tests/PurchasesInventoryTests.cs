/*
 * Drives purchases, inventory and In Tray jobs through the program's own screens: it clicks
 * Command Centre buttons, fills grid cells as a user would and presses Record. Afterwards it
 * reopens the file and checks the stored rows and account balances. WithItems builds a new file
 * with two stock items, FromCommandCentre and ReceiveItems open the screens, and Choose and Type
 * set grid cells. Because Reopen replaces the active file, Database reads the presenter afresh on
 * every call instead of holding one database.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.InTray;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Purchases and inventory jobs run from the program's screens and buttons on a new company file, read back after reopening.</summary>
    [Collection("Company file")]
    public class PurchasesInventoryTests
    {
        /// <summary>
        /// Walks the control tree depth-first, listing each child and then its descendants. The
        /// control passed in is not included.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>
        /// Shows the main window before returning, so screens opened from it are real visible
        /// forms.
        /// </summary>
        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>
        /// Looks only at the view's direct children and requires exactly one grid among them; a
        /// view with none or with two fails here.
        /// </summary>
        internal static DataGridView Grid(GenericView view) => view.Controls.OfType<DataGridView>().Single();

        /// <summary>A new company file with two stock items (Widget, Gadget) held on its Inventory account.</summary>
        internal static OpenCompanyFile WithItems()
        {
            var file = LedgerBankingJobsTests.NewFile();
            // Single requires the new file to hold exactly one account named "Inventory". Both
            // items are then inventoried against that account.
            var inventory = Database(file).Table<Account>().Single(a => a.Name == "Inventory").Id;
            Database(file).Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsBought = true, IsInventory = true, InventoriedAcctId = inventory });
            Database(file).Table<Item>().Add(new Item { Id = 2, ItemNumber = "G1", ItemName = "Gadget", IsBought = true, IsInventory = true, InventoriedAcctId = inventory });
            Database(file).Save();
            return file;
        }

        /// <summary>Opens the screen from its button on that tab of the Command Centre.</summary>
        internal static GenericView FromCommandCentre(OpenCompanyFile file, CommandCentreTabType tab, UIViewType viewType)
        {
            // The chosen tab travels as the entity parameter. The button is then found by name on
            // the selected tab of the only tab control, so its name must equal the view type's
            // enum name.
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, tab));
            Buttons(ViewFieldsTests.All(View(file, UIViewType.CommandCentre)).OfType<TabControl>().Single().SelectedTab).Single(b => b.Name == viewType.ToString()).PerformClick();
            return View(file, viewType);
        }

        /// <summary>Command Centre > Purchases > Enter Purchases, its Kind set to receive items.</summary>
        internal static GenericView ReceiveItems(OpenCompanyFile file)
        {
            // The button opens the bill screen first. Switching its Kind to the ReceiveItem entry
            // brings up a separate receive-items view, which is looked up and waited for in turn.
            FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseBill);
            var bill = View(file, UIViewType.PurchaseBillView);
            WaitFor(() => bill.DataRecord != null);
            var kind = (ComboBox)ViewFieldsTests.Field(bill, null, "Kind");
            kind.SelectedIndex = kind.Items.Cast<object>().ToList().FindIndex(k => k.ToString() == EnterPurchasesFormType.ReceiveItem.ToString());
            var receive = View(file, UIViewType.PurchaseReceiveItemsView);
            WaitFor(() => receive.DataRecord != null);
            return receive;
        }

        /// <summary>The cell of a drop-down column is set to the choice that ends with the text, as the user picks it.</summary>
        internal static void Choose(DataGridViewCell cell, string text)
        {
            // Drop-down cell items are cast to strings. The first one ending with the text wins,
            // and none matching throws.
            cell.Value = ((DataGridViewComboBoxCell)cell).Items.Cast<string>().First(c => c.EndsWith(text));
        }

        /// <summary>The text typed into the cell of the grid's row and column.</summary>
        internal static void Type(DataGridView grid, int row, string column, string text)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            // BeginEdit returns false on a cell that cannot be edited. The assert turns that into
            // a test failure instead of a silent no-op.
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = text;
            // EndEdit commits the typed text through the grid's own parsing, as leaving the cell
            // would.
            grid.EndEdit();
        }

        [Fact]
        public void Items_of_two_kinds_received_without_an_order_once_refused_for_want_of_a_supplier_are_in_stock_at_their_value_after_reopening()
        {
            using (var file = WithItems())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                Database(file).Save();
                var receive = ReceiveItems(file);
                var grid = Grid(receive);
                foreach (var (row, item, units, price) in new[] { (0, "Widget", "5", "2"), (1, "Gadget", "3", "4") })
                {
                    Press(receive, "Add Line");
                    // Each Add Line press must add exactly one row, so the row index in the tuple
                    // stays valid.
                    Assert.Equal(row + 1, grid.Rows.Count);
                    Choose(grid.Rows[row].Cells["Item"], item);
                    Type(grid, row, "UnitAmount", price);
                    Type(grid, row, "ReceiveUnitCount", units);
                }
                // The first Record has no supplier and is refused; the second runs after the card
                // is chosen.
                Press(receive, "Record");
                Assert.Contains("Choose a supplier.", alert.Messages.Last());
                var card = (ComboBox)ViewFieldsTests.Field(receive, null, "Card");
                // Card entries read as card id, two spaces, then name.
                card.SelectedIndex = card.Items.Cast<object>().ToList().FindIndex(c => c.ToString() == "S1  Dockside Supplies");
                Press(receive, "Record");

                file.Reopen();
                Assert.Equal(new[] { 5d, 3d }, Database(file).Table<ItemMovement>().OrderBy(m => m.ItemId).Select(m => m.Quantity));
                // 5 × 2 + 3 × 4 = 10 + 12 = 22.00 of stock.
                Assert.Equal(22m, Database(file).Table<Account>().Single(a => a.Name == "Inventory").CurrentBalance);
                // Receiving without an order still stores a purchase order, holding 5 and 3 as
                // received on its item lines.
                Assert.Equal(new[] { 5m, 3m }, Database(file).Table<PurchaseOrder>().Single().Lines.Where(l => l.ItemId != null).Select(l => l.Received));
            }
        }

        [Fact]
        public void A_receipt_line_shows_the_units_received_times_the_price_and_its_tax_as_recorded()
        {
            using (var file = WithItems())
            {
                Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                Database(file).Save();
                var receive = ReceiveItems(file);
                var card = (ComboBox)ViewFieldsTests.Field(receive, null, "Card");
                card.SelectedIndex = card.Items.Cast<object>().ToList().FindIndex(c => c.ToString() == "S1  Dockside Supplies");
                var grid = Grid(receive);
                Press(receive, "Add Line");
                Choose(grid.Rows[0].Cells["Item"], "Gadget");
                Choose(grid.Rows[0].Cells["TaxCode"], "Goods and services tax");
                Type(grid, 0, "ReceiveUnitCount", "12");
                Type(grid, 0, "UnitAmount", "3.2");
                // 12 × 3.2 = 38.40, and 3.49 is 38.40 ÷ 11 rounded to cents. The same pair is
                // expected on the stored order after reopening.
                Assert.Equal(new object[] { 38.40m, 3.49m }, new[] { grid.Rows[0].Cells["Amount"].Value, grid.Rows[0].Cells["TaxAmount"].Value });
                Press(receive, "Record");

                file.Reopen();
                var order = Database(file).Table<PurchaseOrder>().Single();
                Assert.Equal(new[] { 38.40m, 3.49m }, new[] { order.Subtotal, order.TaxTotal });
            }
        }

        [Fact]
        public void Items_received_on_an_order_taken_off_the_file_meanwhile_are_refused_and_make_no_order_of_their_own()
        {
            using (var file = WithItems())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                // An order of 10 widgets is put straight into the table, giving the register one
                // row to receive on.
                Database(file).Table<PurchaseOrder>().Add(new PurchaseOrder { Id = 1, CardId = 1, PurchaseNumber = "00000001", DateOccurred = System.DateTime.Today, LayoutType = LayoutType.Item, Lines = { new PurchaseLine { Id = 1, ItemId = 1, Description = "Widget", Quantity = 10, UnitPrice = 2m, Amount = 20m } } });
                Database(file).Save();
                var register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                var rows = Grid(register);
                WaitFor(() => rows.Rows.Count > 0);
                // The first visible cell is chosen because WinForms refuses to make a hidden cell
                // current.
                rows.CurrentCell = rows.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(register, "Receive Items");
                var receive = View(file, UIViewType.PurchaseReceiveItemsView);
                Type(Grid(receive), 0, "ReceiveUnitCount", "4");
                // The order is removed while the receive screen is still open, so Record finds it
                // gone.
                Database(file).Table<PurchaseOrder>().Clear();
                Press(receive, "Record");

                Assert.Contains("The order the items are received on is not in the file.", alert.Messages.Last());
                // The refusal leaves no order of its own and no stock movement behind.
                Assert.Empty(Database(file).Table<PurchaseOrder>());
                Assert.Empty(Database(file).Table<ItemMovement>());
            }
        }

        [Fact]
        public void A_receipt_on_an_order_with_gst_shows_its_totals_as_typed_and_its_recap_is_what_record_posts()
        {
            using (var file = WithItems())
            {
                Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                Database(file).Save();
                FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseBill);
                var bill = View(file, UIViewType.PurchaseBillView);
                WaitFor(() => bill.DataRecord != null);
                var kind = (ComboBox)ViewFieldsTests.Field(bill, null, "Kind");
                kind.SelectedIndex = kind.Items.Cast<object>().ToList().FindIndex(k => k.ToString() == EnterPurchasesFormType.Order.ToString());
                var order = View(file, UIViewType.PurchaseOrder);
                NewRecordKindsTests.Choose(order, "Card", "S1  Dockside Supplies");
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(order, null, "Enter Purchases Layout Type"), "Item");
                var lines = Grid(order);
                // 30 × 0.50 = 15.00 and 4 × 8.00 = 32.00, giving the 47.0 subtotal expected after
                // receiving every unit.
                foreach (var (row, item, units, price) in new[] { (0, "Widget", "30", "0.5"), (1, "Gadget", "4", "8") })
                {
                    Press(order, "Add Line");
                    Choose(lines.Rows[row].Cells["Item"], item);
                    Choose(lines.Rows[row].Cells["TaxCode"], "Goods and services tax");
                    Type(lines, row, "UnitCount", units);
                    Type(lines, row, "UnitAmount", price);
                }
                Press(order, "Record");
                var register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                var rows = Grid(register);
                WaitFor(() => rows.Rows.Count > 0);
                rows.CurrentCell = rows.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(register, "Receive Items");
                var receive = View(file, UIViewType.PurchaseReceiveItemsView);
                Type(Grid(receive), 0, "ReceiveUnitCount", "30");
                Type(Grid(receive), 1, "ReceiveUnitCount", "4");
                var subtotal = ViewFieldsTests.Field(receive, null, "Subtotal");
                WaitFor(() => subtotal.Text == "47.0");
                // 4.27 is 47.0 ÷ 11 rounded to cents.
                Assert.Equal("4.27", ViewFieldsTests.Field(receive, null, "Tax Total").Text);
                Press(receive, "Recap");
                // The recap's lines are read from its grid's data source, and the recap is closed
                // before Record. The next assert checks that opening it left the receive screen's
                // subtotal unchanged.
                var recap = ((System.Collections.IEnumerable)Grid(View(file, UIViewType.PurchaseOrderReceiveItemRecap)).DataSource).Cast<VALNEVIK.Huxley.UI.Model.Facades.CashTransactions.UIJournalTransactionFlat>().ToList();
                View(file, UIViewType.PurchaseOrderReceiveItemRecap).Close();
                Assert.Equal("47.0", subtotal.Text);
                Press(receive, "Record");

                file.Reopen();
                var accounts = Database(file).Table<Account>();
                // 47.0 − 4.27 = 42.73 of debits.
                Assert.Equal(42.73m, recap.Sum(l => l.Debit));
                // Per account, the recap's debit minus credit must equal the stored balance.
                // Liability balances are negated to match that sign, so the recap is exactly what
                // Record posted.
                Assert.Equal(recap.GroupBy(l => l.AccountId).Select(g => (g.Key, g.Sum(l => l.Debit - l.Credit))).OrderBy(a => a.Key),
                    accounts.Where(a => a.CurrentBalance != 0).Select(a => (a.Id, a.AccountType == AccountType.Liability ? -a.CurrentBalance : a.CurrentBalance)).OrderBy(a => a.Item1));
            }
        }

        [Fact]
        public void An_inventory_adjustment_of_two_lines_is_recorded_against_the_account_chosen_on_each()
        {
            using (var file = WithItems())
            {
                var adjustment = FromCommandCentre(file, CommandCentreTabType.Inventory, UIViewType.InventoryAdjustment);
                var grid = Grid(adjustment);
                // Each line carries its own account, and the asserts below check that the stored
                // lines keep them in grid order.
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
                // The same 22.00 as the receipt test: 5 × 2 + 3 × 4.
                Assert.Equal(22m, accounts.Single(a => a.Name == "Inventory").CurrentBalance);
            }
        }

        [Fact]
        public void An_item_used_in_an_adjustment_asks_its_warning_on_delete_and_is_kept_with_its_screen_open_on_no_and_deleted_on_yes()
        {
            using (var file = WithItems())
            {
                var adjustment = FromCommandCentre(file, CommandCentreTabType.Inventory, UIViewType.InventoryAdjustment);
                Press(adjustment, "Add Line");
                Choose(Grid(adjustment).Rows[0].Cells["ItemId"], "Widget");
                Type(Grid(adjustment), 0, "UnitCount", "5");
                Type(Grid(adjustment), 0, "UnitCost", "2");
                Choose(Grid(adjustment).Rows[0].Cells["AccountId"], "Subcontractors");
                Press(adjustment, "Record");
                // No is tried first, because after Yes the item is gone and could not be opened
                // again.
                foreach (var answer in new[] { DialogResult.No, DialogResult.Yes })
                {
                    // Only the "This item…" question gets the round's answer; "Delete this
                    // record?" is always confirmed. A fresh alert each round keeps Messages to
                    // that round's two questions.
                    var alert = new PayRunTests.AnsweringAlert(m => m.StartsWith("This item") ? answer : DialogResult.Yes);
                    file.Presenter.MessageBoxAlert = alert;
                    var item = PayrollReachTests.Open(file, UIViewType.ItemList, r => ((VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.UIItemSummary)r).ItemNumber == "W1", UIViewType.InventoryItem);
                    Press(item, "Delete");
                    Assert.Equal(new[] { "Delete this record?", "This item has been used in transactions. Delete it anyway?" }, alert.Messages);
                    // On No the item screen stays open, and on Yes it closes; the reopened file
                    // agrees.
                    Assert.Equal(answer == DialogResult.No, item.Visible);
                    file.Reopen();
                    Assert.Equal(answer == DialogResult.No, Database(file).Table<Item>().Any(i => i.ItemNumber == "W1"));
                }
            }
        }

        [Fact]
        public void An_adjustment_and_a_build_show_before_record_and_on_their_reversal_the_inventory_journal_number_then_stored_and_refuse_each_others_number()
        {
            using (var file = WithItems())
            {
                LedgerKindsTests.Changeable(file, false);
                var adjustment = FromCommandCentre(file, CommandCentreTabType.Inventory, UIViewType.InventoryAdjustment);
                // The number is shown before anything is recorded. The build opened next shows
                // IJ000002, so adjustments and builds draw on one sequence.
                Assert.Equal("IJ000001", ViewFieldsTests.Field(adjustment, null, "Inventory Journal No").Text);
                ViewFieldsTests.Field(adjustment, null, "Memo").Text = "Count";
                Press(adjustment, "Add Line");
                Choose(Grid(adjustment).Rows[0].Cells["ItemId"], "Widget");
                Type(Grid(adjustment), 0, "UnitCount", "5");
                Type(Grid(adjustment), 0, "UnitCost", "2");
                Choose(Grid(adjustment).Rows[0].Cells["AccountId"], "Subcontractors");
                Press(adjustment, "Record");
                var build = FromCommandCentre(file, CommandCentreTabType.Inventory, UIViewType.BuildAssemblies);
                Assert.Equal("IJ000002", ViewFieldsTests.Field(build, null, "Inventory Journal No").Text);
                ViewFieldsTests.Field(build, null, "Memo").Text = "Kit";
                // The build uses up 2 widgets and makes 1 gadget.
                foreach (var (row, item, units, cost) in new[] { (0, "Widget", "-2", "2"), (1, "Gadget", "1", "4") })
                {
                    Press(build, "Add Line");
                    Choose(Grid(build).Rows[row].Cells["ItemId"], item);
                    Type(Grid(build), row, "UnitCount", units);
                    Type(Grid(build), row, "UnitCost", cost);
                }
                Press(build, "Record");
                file.Reopen();

                // Adjustments and builds share the run: the build's reversal typed with the adjustment's number, and the adjustment's with the build's, are refused once.
                var alert = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                // Each tuple gives a memo to find the recorded job, its screen, the number its
                // reversal should show, and a number already held by the other kind.
                foreach (var (memo, screen, number, held) in new[] { ("Kit", UIViewType.BuildAssemblies, "IJ000003", "IJ000001"), ("Count", UIViewType.InventoryAdjustment, "IJ000004", "IJ000002") })
                {
                    Press(LedgerKindsTests.Found(file, memo, screen), "Reverse Transaction");
                    var reversal = View(file, screen);
                    var field = ViewFieldsTests.Field(reversal, null, "Inventory Journal No");
                    Assert.Equal(number, field.Text);
                    // Typing the number held by the other kind is refused. Putting back the shown
                    // number lets the second Record go through.
                    field.Text = held;
                    Press(reversal, "Record");
                    field.Text = number;
                    Press(reversal, "Record");
                }
                Assert.Equal(new[] { "This inventory journal number is already used.", "This inventory journal number is already used." }, alert.Messages);

                file.Reopen();
                // Each kind keeps its own number plus its reversal's: adjustments IJ000001 and
                // IJ000004, builds IJ000002 and IJ000003.
                Assert.Equal(new[] { "IJ000001", "IJ000004" }, Database(file).Table<InventoryAdjustment>().OrderBy(a => a.Id).Select(a => a.EventId));
                Assert.Equal(new[] { "IJ000002", "IJ000003" }, Database(file).Table<BuildItem>().OrderBy(b => b.Id).Select(b => b.EventId));
                // With both jobs reversed, the Inventory account is back to 0.
                Assert.Equal(0m, Database(file).Table<Account>().Single(a => a.Name == "Inventory").CurrentBalance);
            }
        }

        [Fact]
        public void The_in_tray_tile_counts_the_documents_added_to_the_in_tray()
        {
            using (var file = Start())
            {
                var receipt = Path.Combine(file.Folder, "Receipt.pdf");
                var scan = Path.Combine(file.Folder, "Scan.png");
                // Two small files are written into the company file's folder to serve as In Tray
                // documents.
                File.WriteAllBytes(receipt, new byte[] { 1, 2, 3 });
                File.WriteAllBytes(scan, new byte[] { 4 });
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                inTray.AddInTrayDocuments(receipt, scan);
                // Waits until the In Tray has no pending additions left, so both documents are
                // stored before the reopen.
                WaitFor(() => ((InTrayController)inTray.Controller).DataListAdditions.Count == 0);

                file.Reopen();
                file.Window.ShowCommandCentre();
                var tile = Descendants(View(file, UIViewType.CommandCentre)).OfType<Label>().Single(l => l.Text.StartsWith("In Tray documents"));
                // The tile first shows text ending in "..." while it counts, so the wait lets the
                // count finish before it is read.
                WaitFor(() => !tile.Text.EndsWith("..."));
                Assert.Equal("In Tray documents: 2", tile.Text);
            }
        }
    }
}
