/*
 * Drives purchases through clicks on a company file that holds items and one supplier. It covers
 * an order whose items are received and then billed at a lower price, a receipt entered without an
 * order, and a bill started from an In Tray document. Recap opens a screen's journal and closes it
 * again. AssertPosted compares that journal, account by account, with the balances the file holds
 * after reopening, so what the recap showed is what was posted. Every check that matters is made
 * after Reopen, from the stored file.
 */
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
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using Xunit;
using static Huxley.Tests.PurchasesInventoryTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Receipts of items, on an order and without one, and a bill made from an In Tray document, by clicks on a new company file, read back after reopening.</summary>
    [Collection("Company file")]
    public class ReceiptsAndInTrayBillTests
    {
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>
        /// The items file from WithItems plus supplier card S1, saved so it survives the reopens
        /// the tests make.
        /// </summary>
        private static OpenCompanyFile WithSupplier()
        {
            var file = WithItems();
            Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            Database(file).Save();
            return file;
        }

        /// <summary>
        /// The text of the field with the given label, as the screen shows it.
        /// </summary>
        private static string Shown(GenericView view, string label) => ViewFieldsTests.Field(view, null, label).Text;

        /// <summary>The recap's journal as shown in its grid; the recap closed.</summary>
        private static System.Collections.Generic.List<UIJournalTransactionFlat> Recap(OpenCompanyFile file, GenericView screen, UIViewType viewType = UIViewType.PurchaseOrderReceiveItemRecap)
        {
            // The recap opens as its own view; it is closed before returning so that the screen
            // which opened it is in front again for its Record.
            Press(screen, "Recap");
            var recap = View(file, viewType);
            var journal = ((System.Collections.IEnumerable)Grid(recap).DataSource).Cast<UIJournalTransactionFlat>().ToList();
            recap.Close();
            return journal;
        }

        /// <summary>The journal's amount on each account, against the balances the file holds (beyond those it held before).</summary>
        private static void AssertPosted(OpenCompanyFile file, System.Collections.Generic.List<UIJournalTransactionFlat> journal, System.Collections.Generic.Dictionary<int, decimal> before = null)
        {
            // Nets each account's journal lines to debit minus credit and drops zero sums. It then
            // compares them, in id order, with each account's change in balance since before (the
            // whole balance when before is null), with the sign turned for liabilities only. E.g.
            // a 145 credit to a liability nets to −145, and its balance rising by 145 gives −1 ×
            // 145, so the two agree. An account that the journal moves but whose balance did not
            // move, or the reverse, fails the comparison.
            Assert.Equal(journal.GroupBy(l => l.AccountId).Select(g => (g.Key, g.Sum(l => l.Debit - l.Credit))).Where(a => a.Item2 != 0).OrderBy(a => a.Key),
                Database(file).Table<Account>().Select(a => (a.Id, (a.AccountType == AccountType.Liability ? -1 : 1) * (a.CurrentBalance - (before?[a.Id] ?? 0)))).Where(a => a.Item2 != 0).OrderBy(a => a.Item1));
        }

        [Fact]
        public void A_receipt_on_an_order_shows_its_totals_as_the_units_are_typed_and_records_them()
        {
            using (var file = WithSupplier())
            {
                FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseBill);
                NewRecordKindsTests.Choose(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView), "Kind", EnterPurchasesFormType.Order.ToString());
                var order = View(file, UIViewType.PurchaseOrder);
                NewRecordKindsTests.Choose(order, "Card", "S1  Dockside Supplies");
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(order, null, "Enter Purchases Layout Type"), "Item");
                var lines = Grid(order);
                // Widget 40 × 2.50 = 100 and Gadget 5 × 9 = 45, so the order totals 145.
                foreach (var (row, item, units, price) in new[] { (0, "Widget", "40", "2.5"), (1, "Gadget", "5", "9") })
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
                // Selecting the first visible cell of the first row makes that order the one
                // Receive Items acts on.
                rows.CurrentCell = rows.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(register, "Receive Items");
                var receive = View(file, UIViewType.PurchaseReceiveItemsView);
                // The screen as the user sees it, drawn, before the units are typed.
                Application.DoEvents();
                Type(Grid(receive), 0, "ReceiveUnitCount", "40");
                Type(Grid(receive), 1, "ReceiveUnitCount", "5");
                // The totals update as units are typed; waiting for the subtotal lets the screen
                // catch up before all three are read.
                WaitFor(() => Shown(receive, "Subtotal") == "145.0");
                Assert.Equal(new[] { "145.0", "13.18", "145.0" }, new[] { Shown(receive, "Subtotal"), Shown(receive, "Tax Total"), Shown(receive, "Balance Due") });
                Press(receive, "Record");

                file.Reopen();
                Assert.Equal(new[] { 40m, 5m }, Database(file).Table<PurchaseOrder>().Single().Lines.Where(l => l.ItemId != null).Select(l => l.Received));
                // Inventory takes the 145 less its 13.18 tax: 145 − 13.18 = 131.82.
                Assert.Equal(131.82m, Database(file).Table<Account>().Single(a => a.Name == "Inventory").CurrentBalance);

                // Its bill, the widgets at 2.20: what the receipt took in is cleared, the difference comes off the line's account (no variations account is linked).
                var before = Database(file).Table<Account>().ToDictionary(a => a.Id, a => a.CurrentBalance);
                register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                rows = Grid(register);
                WaitFor(() => rows.Rows.Count > 0);
                rows.CurrentCell = rows.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(register, "Convert to Bill");
                var bill = View(file, UIViewType.PurchaseBillView);
                // Widgets at 2.20 instead of 2.50 cut the bill by 40 × 0.30 = 12, and Inventory
                // falls from 131.82 to 120.91, which is 10.91 less.
                Type(Grid(bill), 0, "UnitAmount", "2.2");
                // The bill's recap is read before Record so that it can be compared with what
                // recording posted, measured from the balances saved in before.
                var recap = Recap(file, bill, UIViewType.PurchaseEventRecap);
                Press(bill, "Record");

                file.Reopen();
                // Billing clears the whole amount the receipt put into Items Received Not Billed.
                Assert.Equal(0m, Database(file).Table<Account>().Single(a => a.Name == "Items Received Not Billed").CurrentBalance);
                Assert.Equal(120.91m, Database(file).Table<Account>().Single(a => a.Name == "Inventory").CurrentBalance);
                AssertPosted(file, recap, before);
            }
        }

        [Fact]
        public void A_receipt_of_two_items_entered_without_an_order_shows_its_recap_and_records_what_it_showed()
        {
            using (var file = WithSupplier())
            {
                var receive = ReceiveItems(file);
                NewRecordKindsTests.Choose(receive, "Card", "S1  Dockside Supplies");
                var grid = Grid(receive);
                // Here the price is typed before the units received: 6 × 2 = 12 and 3 × 4.40 =
                // 13.20, 25.20 in all.
                foreach (var (row, item, units, price) in new[] { (0, "Widget", "6", "2"), (1, "Gadget", "3", "4.4") })
                {
                    Press(receive, "Add Line");
                    Choose(grid.Rows[row].Cells["Item"], item);
                    Choose(grid.Rows[row].Cells["TaxCode"], "Goods and services tax");
                    Type(grid, row, "UnitAmount", price);
                    Type(grid, row, "ReceiveUnitCount", units);
                }
                // Maximised (its button), the receipt is the screen in front again once its recap is closed, its Record at hand.
                receive.WindowState = FormWindowState.Maximized;
                var recap = Recap(file, receive);
                // Closing the recap leaves the maximised receipt as the window's active child.
                Assert.Same(receive, file.Window.ActiveMdiChild);
                Press(receive, "Record");

                file.Reopen();
                // The recap's debits total 22.91, and AssertPosted, given no before, compares the
                // journal with whole balances.
                Assert.Equal(22.91m, recap.Sum(l => l.Debit));
                AssertPosted(file, recap);
            }
        }

        [Fact]
        public void A_bill_made_from_an_in_tray_document_is_recorded_with_the_document_linked()
        {
            using (var file = WithSupplier())
            {
                var name = Path.Combine(file.Folder, "Invoice.pdf");
                // A one-byte file named Invoice.pdf in the company folder is what the In Tray is
                // given.
                File.WriteAllBytes(name, new byte[] { 1 });
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                inTray.AddInTrayDocuments(name);
                var documents = Grid(inTray);
                WaitFor(() => documents.Rows.Count == 1);
                documents.CurrentCell = documents.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                // The document row is selected first so that the new bill is made with that
                // document attached.
                Press(inTray, "Create New Bill With Attached Document");
                var bill = NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView);
                NewRecordKindsTests.Choose(bill, "Card", "S1  Dockside Supplies");
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(bill, null, "Enter Purchases Layout Type"), "Item");
                var lines = Grid(bill);
                Press(bill, "Add Line");
                Choose(lines.Rows[0].Cells["Item"], "Widget");
                Type(lines, 0, "UnitCount", "4");
                Type(lines, 0, "UnitAmount", "5");
                Press(bill, "Record");

                file.Reopen();
                var recorded = Database(file).Table<PurchaseEvent>().Single();
                // One Widget line, 4 × 5 = 20.
                Assert.Equal(20m, recorded.TotalAmount);
                var document = Database(file).Table<Document>().Single(d => d.Name == "Invoice.pdf").DocumentId;
                // Exactly one link carries an event Uid. It pairs the document's id, compared as a
                // string, with the recorded bill's Uid; links without an event are ignored.
                Assert.Equal((document, recorded.Uid.ToString()), Database(file).Table<LinkedDocument>().Where(l => l.BusinessEventUid != null).Select(l => (l.DocumentId.ToString(), l.BusinessEventUid)).Single());
                inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                ScreenReachTests.Loaded(inTray);
                // Once linked to the bill, the document is no longer listed in the In Tray.
                Assert.Empty(Grid(inTray).Rows);
            }
        }
    }
}
