/*
 * Drives a new company file through its screens as a user would, by clicking menu entries,
 * choosing combo items, typing into fields and pressing buttons, and then checks what the database
 * stores and what the screens show afterwards. The screen work is done by helpers imported
 * statically from other test classes, such as Start, Click, Loaded, Field, Choose, Press, Rows and
 * Buttons. WithCustomer and AddLine here build the usual starting point of a customer card and a
 * taxed invoice line. Several tests reopen the file before checking, so the values they assert
 * must survive a save and reload, not just sit in the open screens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using Xunit;
using static Huxley.Tests.NewRecordKindsTests;
using static Huxley.Tests.ViewFieldsTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Freight on a sale, a sale's sales person, a sale order's recap, Send To Cee Data's source journal and the Transaction Journal's Delete, by clicks on a file made by New Company File.</summary>
    [Collection("Company file")]
    public class SaleFreightAndExportTests
    {
        /// <summary>
        /// Casts the presenter's active company file to the concrete database so tests can read its
        /// tables directly. The tests call it again after Reopen, so they read whatever the
        /// presenter holds at that moment.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>A new file with the customer Harbour Cafe made on a new card, its freight tax code left as the card gives it.</summary>
        private static OpenCompanyFile WithCustomer()
        {
            var file = Start();
            Click(file, "Card");
            Choose(Loaded(file, UIViewType.Card), "Kind", "Customer");
            Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Harbour Cafe";
            Press(View(file, UIViewType.Card), "Record");
            return file;
        }

        /// <summary>A new line of that amount on Service Income taxed GST.</summary>
        internal static void AddLine(GenericView sale, decimal amount)
        {
            Press(sale, "Add Line");
            // Single means the view must hold exactly one grid; a second grid, or none, makes this
            // throw.
            var grid = sale.Controls.OfType<DataGridView>().Single();
            // The row just added by Add Line is taken to be the grid's last row.
            var line = grid.Rows[grid.Rows.Count - 1];
            // The account and the tax code are found by matching the end or start of the combo
            // text, so a number prefix on the item does not matter. If no item matches, First
            // throws.
            line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith("Service Income"));
            line.Cells["TaxCode"].Value = ((DataGridViewComboBoxCell)line.Cells["TaxCode"]).Items.Cast<string>().First(a => a.StartsWith("GST"));
            line.Cells["Amount"].Value = amount;
        }

        [Fact]
        public void A_sale_with_freight_takes_the_customers_freight_tax_code_and_reopens_as_stored()
        {
            using (var file = WithCustomer())
            {
                Click(file, "SaleInvoice");
                var sale = Loaded(file, UIViewType.SaleInvoiceView);
                Choose(sale, "Card", "Harbour Cafe");
                // The freight tax code is already filled once the customer is chosen, before any
                // line or freight is entered.
                Assert.StartsWith("GST", Field(sale, null, "Freight Tax Code").Text);
                AddLine(sale, 200m);
                Field(sale, null, "Freight").Text = "20";
                Press(sale, "Record");

                file.Reopen();
                var stored = Database(file).Table<SaleEvent>().Single();
                // One 200 line plus 20 freight is 220 before tax. A tax total of 22 is a tenth of
                // 220, so the freight is taxed along with the line, and 220 + 22 gives the 242
                // total.
                Assert.Equal((242m, 22m), (stored.TotalAmount, stored.TaxTotal));
                // The Command Centre is shown first so that the Sales Register is clicked from
                // there, as it would be after opening the file.
                file.Presenter.ShowUIView(UIViewType.CommandCentre, EntityInfo.Empty);
                Click(file, "SalesRegister");
                // Selects the register row whose Id is the stored sale's Id, so Open loads that
                // sale.
                SalesPurchasesReachTests.Choose<IUISalesRegister>(View(file, UIViewType.SalesRegister), r => r.Id == stored.Id);
                Press(View(file, UIViewType.SalesRegister), "Open");
                var reopened = Loaded(file, UIViewType.SaleInvoiceView);
                // Nothing has been paid, so the balance due equals the 242 amount.
                Assert.Equal(new[] { "242", "22", "242" }, new[] { "Amount Proxy", "Tax Total", "Balance Due" }.Select(n => Field(reopened, null, n).Text));
            }
        }

        [Fact]
        public void A_sales_person_is_chosen_from_the_employees_and_shown_on_the_invoice_reopened()
        {
            using (var file = WithCustomer())
            {
                FindAndAgedOpenTests.NewCard(file, "Employee", "Ada Lane");
                Click(file, "SaleInvoice");
                var sale = Loaded(file, UIViewType.SaleInvoiceView);
                Choose(sale, "Card", "Harbour Cafe");
                string[] Offered(string label) => ((ComboBox)Field(sale, null, label)).Items.Cast<object>().Select(i => i.ToString()).ToArray();
                // The Card combo offers only the customer and not the new employee, while Sales
                // Person offers only the employee.
                Assert.Equal(new[] { "Harbour Cafe" }, Offered("Card"));
                Assert.Equal(new[] { "Ada Lane" }, Offered("Sales Person"));
                Choose(sale, "Sales Person", "Ada Lane");
                AddLine(sale, 200m);
                Press(sale, "Record");

                file.Reopen();
                var stored = Database(file).Table<SaleEvent>().Single();
                // The sale stores the employee card's Id, not its name; the name is looked up
                // again when the invoice is reopened.
                Assert.Equal(Database(file).Table<Card>().Single(c => c.Type == CardType.Employee).Id, stored.SalesPersonId);
                file.Presenter.ShowUIView(UIViewType.CommandCentre, EntityInfo.Empty);
                Click(file, "SalesRegister");
                SalesPurchasesReachTests.Choose<IUISalesRegister>(View(file, UIViewType.SalesRegister), r => r.Id == stored.Id);
                Press(View(file, UIViewType.SalesRegister), "Open");
                Assert.Equal("Ada Lane", Field(Loaded(file, UIViewType.SaleInvoiceView), null, "Sales Person").Text);
            }
        }

        [Fact]
        public void A_filled_sale_orders_recap_shows_no_journal_and_with_a_deposit_the_deposits()
        {
            using (var file = WithCustomer())
            {
                Click(file, "SaleInvoice");
                // Choosing the Order kind replaces the invoice view with an order view, so the
                // order is fetched under its own view type.
                Choose(Loaded(file, UIViewType.SaleInvoiceView), "Kind", "Order");
                var order = Loaded(file, UIViewType.SaleOrderView);
                Choose(order, "Card", "Harbour Cafe");
                AddLine(order, 380m);
                AddLine(order, 40m);
                Press(order, "Recap");
                // With nothing paid today, the recap has no journal rows, even though the order
                // has 420 of lines.
                Assert.Empty(Rows(View(file, UIViewType.SaleOrderRecap)));
                // Closing the recap makes the next Recap press open a new one that reflects the
                // payment.
                View(file, UIViewType.SaleOrderRecap).Close();
                Field(order, null, "Paid Today").Text = "100";
                Press(order, "Recap");

                var journal = Rows(View(file, UIViewType.SaleOrderRecap)).Cast<UIJournalTransactionFlat>();
                // The Substring drops everything up to the first space, which strips the account
                // number. A payment of 100 today debits the clearing account and credits Customer
                // Deposits by 100; the 420 of lines is not journalled.
                Assert.Equal(new[] { ("Electronic Clearing Account", 100m, 0m), ("Customer Deposits", 0m, 100m) }, journal.Select(l => (l.AccountName.Substring(l.AccountName.IndexOf(' ') + 1), l.Debit, l.Credit)));
            }
        }

        [Fact]
        public void Send_to_cee_data_with_source_journal_general_journal_writes_the_journals_alone()
        {
            using (var file = Start())
            {
                // A Spend Money entry and a general journal entry are recorded, so the source
                // filter has two journals to choose between.
                LedgerKindsTests.Record(ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney), "Cheque Account", "Rent", "Paid Amount", "Rent", 10m);
                LedgerKindsTests.Record(ScreenReachTests.FromScreensMenu(file, UIViewType.RecordJournal), null, "Accrual", null, "Rent", 30m);
                var screen = ScreenReachTests.FromScreensMenu(file, UIViewType.ImportExport);
                var exported = Path.Combine(file.Folder, "CeeData.xml");
                Field(screen, null, "File Name").Text = exported;
                Tick((DateTimePicker)Field(screen, "Journal Criteria", "From Date"));
                Tick((DateTimePicker)Field(screen, "Journal Criteria", "To Date"));
                LedgerKindsTests.Pick((ComboBox)Field(screen, "Journal Criteria", "Source Journal"), "GeneralJournal");
                Press(screen, "Send To Cee Data");

                var written = XDocument.Load(exported).Root.Elements("Transaction").ToList();
                // Distinct pairs reduce every written Transaction element to one, from the general
                // journal memo Accrual. A row from the Spend Money entry would add a second pair
                // and fail the test.
                Assert.Equal(new[] { ("GJ", "Accrual") }, written.Select(t => (t.Attribute("Src").Value, t.Attribute("Memo").Value)).Distinct());
            }
        }

        [Fact]
        public void Delete_is_offered_only_on_lists_whose_own_records_it_deletes()
        {
            using (var file = Start())
            {
                LedgerKindsTests.Record(ScreenReachTests.FromScreensMenu(file, UIViewType.RecordJournal), null, "Accrual", null, "Rent", 30m);
                var journal = ScreenReachTests.FromScreensMenu(file, UIViewType.TransactionJournal);
                // Waits until the journal lists the recorded entry, so the button check runs on a
                // loaded screen.
                WaitFor(() => Rows(journal).Count > 0);

                Assert.DoesNotContain("Delete", Buttons(journal).Select(b => b.Text));
                // Nor do the recurring transactions (src gives them no deleting service), the identifiers' fixed letters and the accounts whose opening balances are entered.
                Assert.DoesNotContain("Delete", Buttons(SalesPurchasesReachTests.Tab(ScreenReachTests.FromScreensMenu(file, UIViewType.ToDoList), "Recurring Transactions")).Select(b => b.Text));
                Assert.All(new[] { UIViewType.Identifier, UIViewType.AccountOpeningBalances }, v => Assert.DoesNotContain("Delete", Buttons(ScreenReachTests.FromScreensMenu(file, v)).Select(b => b.Text)));
                // Nor does a list's Delete key take a row off the screen (a letter, a card) that nothing deletes.
                Assert.All(new[] { UIViewType.Identifier, UIViewType.CardList }, v => Assert.False(ScreenReachTests.FromScreensMenu(file, v).Controls.OfType<DataGridView>().Single().AllowUserToDeleteRows));
                // These lists do offer Delete.
                Assert.All(new[] { UIViewType.CardList, UIViewType.JobList, UIViewType.AccountList, UIViewType.TaxCodeList }, v => Assert.Contains("Delete", Buttons(ScreenReachTests.FromScreensMenu(file, v)).Select(b => b.Text)));
            }
        }
    }
}
