/*
 * Enters transactions through the screens' own controls (drop-downs, text boxes and grid cells)
 * instead of setting record properties, records them, and checks what the reopened file holds.
 * Setup seeds four accounts, a receivables default and one customer card, saves, shows the main
 * window and sets the presenter's alert. Field finds an input by the label beside it, Choose picks
 * a drop-down item by its shown text, and EnterLine adds a grid row and fills its cells one at a
 * time through an edit session. After Record the screen must be disposed, and Reopen makes the
 * balances and records read back from storage.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Shares the "Company file" collection with the other screen tests, so xUnit does not run them
    /// in parallel with each other.
    /// </summary>
    [Collection("Company file")]
    public class ViewLinesTests
    {
        /// <summary>
        /// The constants double as the seeded account ids and the card id, so assertions can name
        /// accounts; Customer shares the value 1 with Bank but belongs to the cards table.
        /// </summary>
        private const int Bank = 1, Rent = 2, Sales = 3, Receivables = 4, Customer = 1;

        /// <summary>
        /// Returns the database for seeding and reading. After Reopen, tests fetch the active
        /// database from the presenter again instead of using this one.
        /// </summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Rent, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Sales, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Save();
            file.Window.Show();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            return database;
        }

        private static GenericView View(OpenCompanyFile file, UIViewType viewType) => (GenericView)file.Presenter.GetOpenFormOfType(viewType);

        private static DataGridView Grid(GenericView view) => view.Controls.OfType<DataGridView>().Single();

        /// <summary>
        /// Searches only buttons placed directly in a FlowLayoutPanel on the view, and Single
        /// requires exactly one with that caption.
        /// </summary>
        private static void Press(GenericView view, string text) => view.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == text).PerformClick();

        /// <summary>
        /// Takes the single TableLayoutPanel held by a Panel on the view and returns the control
        /// that follows the matching label in Controls order. If no label matches, FindIndex gives
        /// -1 and the first control is returned.
        /// </summary>
        private static Control Field(GenericView view, string label)
        {
            var fields = view.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<TableLayoutPanel>()).Single().Controls.Cast<Control>().ToList();
            return fields[fields.FindIndex(c => c is Label && c.Text == label) + 1];
        }

        /// <summary>
        /// Selects the first item whose ToString matches exactly, including the two spaces. No
        /// match gives -1, which leaves the drop-down with nothing selected.
        /// </summary>
        private static void Choose(ComboBox dropDown, string text) => dropDown.SelectedIndex = dropDown.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == text);

        /// <summary>Adds a line with the screen's Add Line button and types into its cells as a user does (a drop-down's item chosen, a box ticked).</summary>
        private static void EnterLine(GenericView view, params (string Column, string Text)[] cells)
        {
            // Add Line must leave the new row as the grid's current row, since every cell below is
            // found through CurrentRow.
            Press(view, "Add Line");
            var grid = Grid(view);
            foreach (var (column, text) in cells)
            {
                grid.CurrentCell = grid.CurrentRow.Cells[column];
                // Check box cells take their value directly, parsed from "true" or "false",
                // because they have no text editor to type into.
                if (grid.CurrentCell is DataGridViewCheckBoxCell)
                {
                    grid.CurrentCell.Value = bool.Parse(text);
                    continue;
                }
                // BeginEdit(false) opens the cell's editing control without selecting its text.
                // For drop-down columns that control is a ComboBox and gets an item chosen; for
                // other columns its Text is set.
                grid.BeginEdit(false);
                if (grid.EditingControl is ComboBox choices)
                {
                    Choose(choices, text);
                }
                else
                {
                    grid.EditingControl.Text = text;
                }
                // EndEdit commits the typed or chosen value to the cell before the next column is
                // made current.
                grid.EndEdit();
            }
        }

        /// <summary>
        /// A spend of 80 from the cheque account to Rent is expected to take the bank balance to
        /// -80 and Rent to 80. Reopening the stored payment must show the line's account and amount
        /// again in the grid.
        /// </summary>
        [Fact]
        public void A_spend_money_line_entered_in_the_grid_is_recorded_posted_and_shown_again()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(EditMode.New));
                var view = View(file, UIViewType.SpendMoney);
                // The item text is the account as the drop-down shows it.
                Choose((ComboBox)Field(view, "Account"), "1-1110  Cheque Account");
                Field(view, "Paid Amount").Text = "80";
                EnterLine(view, ("Account", "6-6100  Rent"), ("Amount", "80"));
                Press(view, "Record");
                Assert.True(view.IsDisposed);

                // Reopen reloads the company file, so the database is fetched again from the
                // presenter before the balances are read.
                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(new[] { -80m, 80m }, new[] { Bank, Rent }.Select(id => database.Table<Account>().Single(a => a.Id == id).CurrentBalance));
                var stored = file.Context().CreateService<IIntCashPaymentEventService>().GetAllItems().Single();
                file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(null, stored.Id, EditMode.Edit));
                // FormattedValue is the text the grid shows, so the account comes back as its
                // drop-down text and the amount as "80".
                var row = Grid(View(file, UIViewType.SpendMoney)).Rows.Cast<DataGridViewRow>().Single();
                Assert.Equal(new[] { "6-6100  Rent", "80" }, new[] { row.Cells["Account"].FormattedValue, row.Cells["Amount"].FormattedValue });
            }
        }

        /// <summary>
        /// A 200 debit to the bank and a 200 credit to Sales balance, so Record is expected to
        /// close the screen; both balances then read 200.
        /// </summary>
        [Fact]
        public void A_journal_of_two_lines_entered_in_the_grid_is_recorded_when_balanced()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
                var view = View(file, UIViewType.RecordJournal);
                Field(view, "Memo").Text = "Cash sales";
                // This grid names its account column AccountId, while the spend money and sale
                // grids use Account.
                EnterLine(view, ("AccountId", "1-1110  Cheque Account"), ("Amount", "200"));
                // Only the second line sets IsCredit, so the first keeps its default, and the
                // stored lines are expected to show it as false.
                EnterLine(view, ("AccountId", "4-4100  Sales"), ("Amount", "200"), ("IsCredit", "true"));
                Press(view, "Record");
                Assert.True(view.IsDisposed);

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var journal = database.Table<GeneralJournal>().Single();
                // Lines are compared in order: the bank debit first, then the Sales credit.
                Assert.Equal(new[] { (Bank, 200m, false), (Sales, 200m, true) }, journal.Lines.Select(l => (l.AccountId, l.Amount, l.IsCredit)));
                Assert.Equal(new[] { 200m, 200m }, new[] { Bank, Sales }.Select(id => database.Table<Account>().Single(a => a.Id == id).CurrentBalance));
            }
        }

        /// <summary>
        /// Picking the customer in the Card drop-down and entering a 200 line to Sales is expected
        /// to record a sale of 200. It should also raise both Trade Debtors, the receivables
        /// default, and Sales by 200.
        /// </summary>
        [Fact]
        public void A_sale_for_a_customer_chosen_in_its_card_field_with_a_line_added_in_the_grid_is_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(EditMode.New));
                // Polls as WaitFor does in the join tests, up to 500 times at 10 ms, until the
                // screen has its record.
                for (var i = 0; i < 500 && invoice.GetDataRecord() == null; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                var view = View(file, UIViewType.SaleInvoiceView);
                Choose((ComboBox)Field(view, "Card"), "C1  Harbour Cafe");
                EnterLine(view, ("Account", "4-4100  Sales"), ("Amount", "200"));
                Press(view, "Record");
                Assert.True(view.IsDisposed);

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(200m, database.Table<SaleEvent>().Single().TotalAmount);
                Assert.Equal(new[] { 200m, 200m }, new[] { Receivables, Sales }.Select(id => database.Table<Account>().Single(a => a.Id == id).CurrentBalance));
            }
        }
    }
}
