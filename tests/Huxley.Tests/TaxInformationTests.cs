/*
 * Checks a general journal's tax summary and where its tax is posted in the ledger. Each test
 * builds a company file, either seeding accounts and tax codes through Setup or using the new-file
 * screens, and enters journal lines on the record or through the grid. It then opens the Tax
 * Information screen from the journal and compares that screen's rows and total. Tax changed on
 * that screen returns to the journal lines through ApplyNewTaxRates or when the screen closes, and
 * account balances read after saving show where it was posted. A journal that no longer balances
 * once its tax is added, or whose code has no tax accounts, must be refused.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Sharing the "Company file" collection keeps xUnit from running these tests in parallel with
    /// the other classes in it, since they all work on company files and open forms.
    /// </summary>
    [Collection("Company file")]
    public class TaxInformationTests
    {
        /// <summary>
        /// Bank, Sales, Collected and Paid are account ids and Gst and Untracked are tax code ids,
        /// so Bank and Gst both being 1 refer to rows in different tables.
        /// </summary>
        private const int Bank = 1, Sales = 2, Collected = 3, Paid = 4, Gst = 1, Untracked = 2;

        /// <summary>
        /// Writes four accounts and two tax codes straight into the open database and saves them,
        /// so no screens are needed. It must run before any journal lines refer to these ids.
        /// </summary>
        private static void Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Sales, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Collected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<Account>().Add(new Account { Id = Paid, AccountType = AccountType.Asset, AccountNumber = "2330", Name = "GST Paid" });
            // GST sends tax on credit lines to Collected and tax on debit lines to Paid, as the
            // tests' balances show. At rate 10, an inclusive 110 splits into 100 taxable and 10
            // tax.
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Description = "Goods and services tax", Rate = 10m, CodeType = TaxCodeType.GoodsAndServicesTax, CollectedAccountId = Collected, PaidAccountId = Paid });
            // This code has no collected or paid account, and the last test expects a journal
            // using it to be refused on saving.
            database.Table<TaxCode>().Add(new TaxCode { Id = Untracked, Code = "UNT", Description = "Tax without accounts", Rate = 5m, CodeType = TaxCodeType.GoodsAndServicesTax });
            database.Save();
        }

        /// <summary>
        /// Reads an account back from the database so its CurrentBalance can be checked after a
        /// save. Single throws if the id is missing.
        /// </summary>
        private static Account Stored(OpenCompanyFile file, int id) =>
            ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == id);

        /// <summary>
        /// Opens a new Record Journal screen and returns its controller. The tax-inclusive flag
        /// decides whether line amounts already contain their tax.
        /// </summary>
        private static RecordJournalController NewJournal(OpenCompanyFile file, bool taxInclusive)
        {
            var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
            journal.DataRecord.IsTaxInclusive = taxInclusive;
            return journal;
        }

        /// <summary>Closes the open screens but the journal, so the next screen of a type opens anew.</summary>
        private static void CloseOthers(OpenCompanyFile file, RecordJournalController journal = null)
        {
            // Confirmation prompts are turned off first, so closing a form with unsaved changes
            // does not stop on a message box.
            file.Presenter.HideConfirmationMessageOnOpenWindows();
            // With no journal given, every form is closed. Otherwise the open Record Journal form
            // is kept, so the journal's record stays usable.
            file.Presenter.CloseAllFormsExcept(journal == null ? new Form[0] : new[] { (Form)file.Presenter.GetOpenFormOfType(UIViewType.RecordJournal) });
        }

        /// <summary>
        /// Adds a line to the journal's record. A null taxCodeId leaves the line without a tax
        /// code, and credit chooses the line's side.
        /// </summary>
        private static void Line(UIGeneralAccountingEvent journal, int accountId, decimal amount, bool credit, int? taxCodeId = null)
        {
            var line = (UIGeneralAccountingEventLine)journal.Lines.AddNew();
            line.AccountId = accountId;
            line.Amount = amount;
            line.IsCredit = credit;
            line.TaxCodeId = taxCodeId;
        }

        [Fact]
        public void A_recorded_journal_shows_its_tax_by_tax_code()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // Tax-inclusive credits of 110 and 220 at GST's rate of 10 hold 10 and 20 of tax.
                // The screen should therefore show 300 taxed and 30 tax, and Sales and GST
                // Collected should end at 300 and 30.
                var journal = NewJournal(file, true);
                Line(journal.DataRecord, Bank, 330m, false);
                Line(journal.DataRecord, Sales, 110m, true, Gst);
                Line(journal.DataRecord, Sales, 220m, true, Gst);
                journal.SaveChanges(new[] { journal.DataRecord });
                // The saved journal's id is read back so the same journal can be opened for
                // editing after the file is reopened.
                var id = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>().Single().Id;

                // Reopening loads the file anew, so the journal edited next is the stored one. The
                // window is shown so that forms can be opened and clicked.
                file.Reopen();
                file.Window.Show();
                file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, id, EditMode.Edit));
                var view = (VALNEVIK.Huxley.App.Views.GenericView)file.Presenter.GetOpenFormOfType(UIViewType.RecordJournal);
                // The Tax button sits in a FlowLayoutPanel on the journal's view, and clicking it
                // opens the Tax Information screen.
                view.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Tax").PerformClick();
                var info = (TaxInformationController)((VALNEVIK.Huxley.App.Views.GenericView)file.Presenter.GetOpenFormOfType(UIViewType.TaxInformation)).Controller;
                var gst = Assert.Single(info.DataList);
                Assert.Equal("GST", gst.Code);
                Assert.Equal(300m, gst.TaxableAmount);
                Assert.Equal(30m, gst.TaxAmount);
                Assert.Equal(30m, info.TaxTotal);
                // The tax screen of a journal opened for editing can still be changed.
                Assert.False(info.IsDisplayOnly);
                Assert.Equal(300m, Stored(file, Sales).CurrentBalance);
                Assert.Equal(30m, Stored(file, Collected).CurrentBalance);
            }
        }

        /// <summary>The Tax screen of the screen's record, opened by its Tax button: its rows' code, amount taxed and tax, and the total over them.</summary>
        private static (string Rows, string Total, DataGridView Grid) Tax(OpenCompanyFile file, GenericView screen)
        {
            ViewJoinTests.Press(screen, "Tax");
            var tax = ViewJoinTests.View(file, UIViewType.TaxInformation);
            var grid = tax.Controls.OfType<DataGridView>().Single();
            // Each row becomes the formatted values of its Code, TaxableAmount and TaxAmount cells
            // joined by spaces, and rows are joined by "; ", for example "GST 400 40; N-T 440 0".
            // The single Label holds the total text.
            return (string.Join("; ", grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", new[] { "Code", "TaxableAmount", "TaxAmount" }.Select(c => r.Cells[c].FormattedValue)))), tax.Controls.OfType<Label>().Single().Text, grid);
        }

        /// <summary>A line added on the screen's grid: its account, amount and tax code chosen or typed as a user does.</summary>
        private static void Line(GenericView screen, string account, string amount, string taxCode, string accountColumn = "Account", string taxCodeColumn = "TaxCode")
        {
            ViewJoinTests.Press(screen, "Add Line");
            var grid = screen.Controls.OfType<DataGridView>().Single();
            // Add Line appends the new row last, so the last index is the row to fill.
            var row = grid.Rows.Count - 1;
            foreach (var (column, text) in new[] { (accountColumn, account), (taxCodeColumn, taxCode) })
            {
                // Picks the first combo box item whose text ends with the given text. First throws
                // if no item matches.
                grid.Rows[row].Cells[column].Value = ((DataGridViewComboBoxCell)grid.Rows[row].Cells[column]).Items.Cast<string>().First(c => c.EndsWith(text));
            }
            // The amount is typed only after the account and tax code are set.
            PurchasesInventoryTests.Type(grid, row, "Amount", amount);
        }

        [Fact]
        public void The_tax_button_lists_the_tax_by_code_with_its_total_and_a_tax_typed_on_a_new_journal_is_posted()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                NewRecordKindsTests.Click(file, "RecordJournal");
                var journal = NewRecordKindsTests.Loaded(file, UIViewType.RecordJournal);
                ((CheckBox)ViewFieldsTests.Field(journal, null, "Is Tax Inclusive")).Checked = true;
                // Each 440 typed here includes its tax, because Is Tax Inclusive was ticked just
                // before.
                Line(journal, "Office Supplies", "440", "Goods and services tax", "AccountId", "TaxCodeId");
                Line(journal, "Cheque Account", "440", "No tax", "AccountId", "TaxCodeId");
                // Row 1, the Cheque Account line, is made the credit so that the two 440 lines
                // balance.
                journal.Controls.OfType<DataGridView>().Single().Rows[1].Cells["IsCredit"].Value = true;
                var (rows, total, grid) = Tax(file, journal);
                // At GST's rate of 10, an inclusive 440 is 400 taxed plus 40 tax. The no-tax line
                // shows its whole 440 with no tax.
                Assert.Equal(("GST 400 40; N-T 440 0", "Tax Total: 40"), (rows, total));
                // The tax typed is spread over the lines of its code as the screen closes, and recorded with the journal.
                PurchasesInventoryTests.Type(grid, 0, "TaxAmount", "41");
                // The total follows the typed row at once, before the screen is closed.
                Assert.Equal("Tax Total: 41", ViewJoinTests.View(file, UIViewType.TaxInformation).Controls.OfType<Label>().Single().Text);
                ViewJoinTests.View(file, UIViewType.TaxInformation).Close();
                // Record saves the journal with the 41 of tax spread onto its GST line.
                ViewJoinTests.Press(journal, "Record");

                // A spend money's, a sale's and a bill's tax (its prices including tax) are shown alike, and only: they are worked out at the codes' rates as they are recorded.
                foreach (var screen in new[] { ("SpendMoney", UIViewType.SpendMoney, "Office Supplies", "GST 110 11", "11"), ("SaleInvoice", UIViewType.SaleInvoiceView, "Sales", "GST 110 11", "11"), ("PurchaseBill", UIViewType.PurchaseBillView, "Office Supplies", "GST 100 10", "10") })
                {
                    // Each tuple holds the Command Centre button, the screen's view type, the line
                    // account, the expected GST row and the expected total.
                    NewRecordKindsTests.Click(file, screen.Item1);
                    var transaction = NewRecordKindsTests.Loaded(file, screen.Item2);
                    Line(transaction, screen.Item3, "110", "Goods and services tax");
                    Line(transaction, screen.Item3, "50", "No tax");
                    (rows, total, grid) = Tax(file, transaction);
                    // The tax grid on these screens is read-only. A 110 GST line shows 110 taxed
                    // and 11 tax for spend money and sales, but 100 and 10 for the bill, whose
                    // price includes the tax.
                    Assert.Equal((screen.Item4 + "; N-T 50 0", "Tax Total: " + screen.Item5, true), (rows, total, grid.ReadOnly));
                    ViewJoinTests.View(file, UIViewType.TaxInformation).Close();
                }

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // After reopening, the journal's 41 of tax has brought Office Supplies from 440 to
                // 399, GST Paid stands at -41, and the cheque account is down the full 440.
                Assert.Equal(new[] { 399m, -41m, -440m }, new[] { "Office Supplies", "GST Paid", "Cheque Account" }.Select(n => database.Table<Account>().Single(a => a.Name == n).CurrentBalance));
            }
        }

        [Fact]
        public void A_tax_total_changed_by_hand_is_spread_over_the_lines_and_posted_unless_the_screen_is_display_only()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journal = NewJournal(file, true);
                Line(journal.DataRecord, Bank, 330m, false);
                Line(journal.DataRecord, Sales, 110m, true, Gst);
                Line(journal.DataRecord, Sales, 220m, true, Gst);

                // Opened with only the record, the tax screen is display-only. Its changed tax is
                // therefore not applied, and the lines keep a null TaxAmount.
                var shown = file.Open<TaxInformationController>(UIViewType.TaxInformation, new EntityInfo(null, null, EditMode.None, journal.DataRecord));
                shown.DataList[0].TaxAmount = 40m;
                shown.ApplyNewTaxRates();
                Assert.Equal(new decimal?[] { null, null, null }, journal.DataRecord.Lines.Select(l => l.BusinessObject.TaxAmount));
                // The first tax screen must be closed before the screen is opened again with a
                // different setting.
                CloseOthers(file, journal);

                // The trailing false makes this tax screen editable, so ApplyNewTaxRates writes
                // the tax to the lines.
                var edited = file.Open<TaxInformationController>(UIViewType.TaxInformation, new EntityInfo(null, null, EditMode.None, journal.DataRecord, false));
                edited.DataList[0].TaxAmount = 30.01m;
                edited.ApplyNewTaxRates();
                // 30.01 is spread over the two GST lines by their amounts. 30.01 × 110/330 ≈
                // 10.003 and 30.01 × 220/330 ≈ 20.007 round to 10.00 and 20.01, which add back to
                // 30.01, and the bank line has no code and stays null.
                Assert.Equal(new decimal?[] { null, 10.00m, 20.01m }, journal.DataRecord.Lines.Select(l => l.BusinessObject.TaxAmount));
                journal.SaveChanges(new[] { journal.DataRecord });
                // The hand-set tax is what gets posted: GST Collected receives 30.01, and Sales
                // receives the rest of the 330, 299.99.
                Assert.Equal(30.01m, Stored(file, Collected).CurrentBalance);
                Assert.Equal(299.99m, Stored(file, Sales).CurrentBalance);

                // Recalculate works the tax out again from the code's rate, which brings the
                // hand-set amount back to 30.
                edited.Recalculate();
                Assert.Equal(30m, edited.TaxTotal);
            }
        }

        [Fact]
        public void Tax_is_added_to_an_exclusive_journal_before_it_must_balance_and_a_code_without_a_tax_account_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var unbalanced = NewJournal(file, false);
                // This journal is exclusive, so GST adds 10 to the 100 debit. That leaves 110
                // against a 100 credit, and saving must fail.
                Line(unbalanced.DataRecord, Bank, 100m, false, Gst);
                Line(unbalanced.DataRecord, Sales, 100m, true);
                Assert.ThrowsAny<Exception>(() => unbalanced.SaveChanges(new[] { unbalanced.DataRecord }));
                // No journal is passed, so every form is closed before the next journal is opened.
                CloseOthers(file);

                var untracked = NewJournal(file, true);
                Line(untracked.DataRecord, Bank, 105m, false);
                // This inclusive journal balances at 105, but its code has no tax accounts, so
                // saving must still fail.
                Line(untracked.DataRecord, Sales, 105m, true, Untracked);
                Assert.ThrowsAny<Exception>(() => untracked.SaveChanges(new[] { untracked.DataRecord }));
                CloseOthers(file);
                // Neither refused journal reached the database.
                Assert.Empty(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>());

                var purchase = NewJournal(file, false);
                // A debit on Sales with GST adds 10 of tax, which balances the 110 credit. Tax on
                // a debit line goes to GST Paid.
                Line(purchase.DataRecord, Sales, 100m, false, Gst);
                Line(purchase.DataRecord, Bank, 110m, true);
                purchase.SaveChanges(new[] { purchase.DataRecord });
                Assert.Equal(10m, Stored(file, Paid).CurrentBalance);
                Assert.Equal(-110m, Stored(file, Bank).CurrentBalance);
            }
        }
    }
}
