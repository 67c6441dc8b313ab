/*
 * Drives the application's screens as a user would, through menus, grid cells, fields and buttons,
 * on a new company file, then checks the stored tables. Each test opens a file in a using block so
 * it is disposed at the end, edits a view, presses Record, and calls Reopen before asserting. File
 * creation, view lookup, waiting and button presses come from helpers imported statically. The
 * local helpers cast the presenter's active file to the database type and find a view's one grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant;
using VALNEVIK.Huxley.UI.Model.Facades.Identifiers;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using Xunit;
using static Huxley.Tests.LedgerBankingJobsTests;
using static Huxley.Tests.ScreenReachTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Ledger, banking and setup jobs done through the screens' buttons on a file made by the new company file assistant.</summary>
    [Collection("Company file")]
    public class LedgerBankingReachTests
    {
        /// <summary>
        /// The cast throws if the active file is of another type; each call reads ActiveCompanyFile
        /// afresh, so a call made after Reopen sees whichever file is active then.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>
        /// Controls lists only direct children, so a grid nested in a panel is not found, and
        /// Single throws on none or several.
        /// </summary>
        private static DataGridView Grid(GenericView view) => view.Controls.OfType<DataGridView>().Single();

        /// <summary>The cell of a drop-down column is set to the choice that ends with the text, as the user picks it.</summary>
        private static void Choose(DataGridViewCell cell, string text)
        {
            // First throws if no item ends with the text; matching on the end lets an item with
            // text before the name still be chosen.
            cell.Value = ((DataGridViewComboBoxCell)cell).Items.Cast<string>().First(c => c.EndsWith(text));
        }

        [Fact]
        public void Two_waiting_payments_ticked_are_paid_electronically_from_the_bank_with_their_bank_file()
        {
            using (var file = NewFile())
            {
                // The ids are taken before any screen runs so the same accounts can be found again
                // after Reopen.
                var bank = Database(file).Table<Account>().Single(a => a.Name == "Cheque Account");
                var clearing = Database(file).Table<Account>().Single(a => a.Name == "Electronic Clearing Account");
                var accounts = FromScreensMenu(file, UIViewType.AccountList);
                WaitFor(() => Rows(accounts).Count > 0);
                // WinForms throws when CurrentCell is set to a hidden cell, hence the first
                // visible one; the selected row is what Open acts on.
                Grid(accounts).CurrentCell = Grid(accounts).Rows.Cast<DataGridViewRow>().Single(r => ((UIAccountSummary)r.DataBoundItem).AccountName == "Cheque Account").Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(accounts, "Open");
                var details = View(file, UIViewType.Account);
                ((CheckBox)ViewFieldsTests.Field(details, "Banking Details", "Create Bank File")).Checked = true;
                ViewFieldsTests.Field(details, "Banking Details", "Bank Code").Text = "BNK";
                ViewFieldsTests.Field(details, "Banking Details", "Company Trading Name").Text = "Harbour Cafe";
                ViewFieldsTests.Field(details, "Banking Details", "Direct Entry User Id").Text = "301500";
                ViewFieldsTests.Field(details, "Bank", "Account Name").Text = "Harbour Cafe";
                ViewFieldsTests.Field(details, "Bank", "Account Number").Text = "123456";
                ViewFieldsTests.Field(details, "Bank", "Bank Number").Text = "062-000";
                Press(details, "Record");
                // Two payments into the clearing account, 77 and 23, add to the 100 expected below
                // in the bank file and the balances.
                PayRent(file, clearing.Id, 77m);
                PayRent(file, clearing.Id, 23m);

                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Banking));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "TabPrepareElectronicPayments").PerformClick();
                var view = View(file, UIViewType.TabPrepareElectronicPayments);
                var account = (ComboBox)ViewFieldsTests.Field(view, null, "Account");
                // FindIndex gives -1 when nothing matches, which leaves the combo box with no
                // selection.
                account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().EndsWith("Cheque Account"));
                foreach (DataGridViewRow row in Grid(view).Rows)
                {
                    // Every waiting row is ticked, so both payments are taken into the one
                    // electronic payment.
                    row.Cells[nameof(UIPrepareElectronicPaymentSummary.RemittanceCheckState)].Value = true;
                }
                var bankFile = Path.Combine(file.Folder, "payments.aba");
                ViewFieldsTests.Field(view, null, "Bank File").Text = bankFile;
                Press(view, "Record");

                file.Reopen();
                // Only lines starting with "T," are compared: one is expected, carrying the 2
                // payments and their 100.00 total.
                Assert.Equal(new[] { "T,2,100.00" }, File.ReadAllLines(bankFile).Where(l => l.StartsWith("T,")));
                // The bank pays out 77 + 23 = 100, so it ends at -100, and the clearing account is
                // back to zero once both are paid.
                Assert.Equal(-100m, Database(file).Table<Account>().Single(a => a.Id == bank.Id).CurrentBalance);
                Assert.Equal(0m, Database(file).Table<Account>().Single(a => a.Id == clearing.Id).CurrentBalance);
            }
        }

        [Fact]
        public void Each_linked_accounts_screen_lists_its_own_settings_and_keeps_the_account_chosen()
        {
            using (var file = NewFile())
            {
                var screens = new[] { UIViewType.BankingLinkedAccounts, UIViewType.PayrollLinkedAccounts, UIViewType.PurchasesLinkedAccounts, UIViewType.SalesLinkedAccounts };
                // Select is lazy; ToList visits every screen in turn, recording each one, before
                // the file is reopened.
                var chosen = screens.Select(screen =>
                {
                    var view = FromScreensMenu(file, screen);
                    var rows = Rows(view).Cast<UIDefaultAccount>().ToList();
                    Assert.InRange(rows.Count, 4, 7);
                    // Takes the first setting with no account yet; First throws if every setting
                    // already has one.
                    var row = Grid(view).Rows.Cast<DataGridViewRow>().First(r => ((UIDefaultAccount)r.DataBoundItem).AccountId == null);
                    // The account is picked through the AccountId drop-down, so the Account column
                    // must stay hidden while SettingType shows.
                    Assert.True(row.Cells[nameof(UIDefaultAccount.SettingType)].Visible && !row.Cells[nameof(UIDefaultAccount.Account)].Visible);
                    Choose(row.Cells["AccountId"], "Office Supplies");
                    // The setting type is kept to find the stored default account by it after
                    // Reopen.
                    var type = ((UIDefaultAccount)row.DataBoundItem).SettingType;
                    Press(view, "Record");
                    return type;
                }).ToList();

                file.Reopen();
                var office = Database(file).Table<Account>().Single(a => a.Name == "Office Supplies").Id;
                // Single requires one stored default account per setting type, each pointing at
                // Office Supplies.
                Assert.All(chosen, type => Assert.Equal(office, Database(file).Table<DefaultAccount>().Single(d => d.SettingType == type).AccountId));
            }
        }

        [Fact]
        public void Opening_balances_entered_on_the_setup_assistant_s_accounts_page_are_kept()
        {
            using (var file = NewFile())
            {
                var view = FromScreensMenu(file, UIViewType.ESAAccounts);
                // Rows are read only once the grid has been filled.
                WaitFor(() => Rows(view).Count > 0);
                var bank = Grid(view).Rows.Cast<DataGridViewRow>().Single(r => ((UIAccountWizardSummary)r.DataBoundItem).Name == "Cheque Account");
                bank.Cells[nameof(UIAccountWizardSummary.CurrentYearOpeningBalance)].Value = 2000m;
                var capital = Grid(view).Rows.Cast<DataGridViewRow>().Single(r => ((UIAccountWizardSummary)r.DataBoundItem).Name == "Owner's Capital");
                capital.Cells[nameof(UIAccountWizardSummary.CurrentYearOpeningBalance)].Value = 1500m;
                // The Historical Balancing account is expected to stay off this list.
                Assert.DoesNotContain(Rows(view).Cast<UIAccountWizardSummary>(), a => a.Name == "Historical Balancing");
                // The label shows the gap between the two balances entered: 2000 - 1500 = 500.
                Assert.Single(ViewFieldsTests.All(view).OfType<Label>(), l => l.Text == "Opening Balance Diff: 500");
                Press(view, "Record");

                file.Reopen();
                Assert.Equal(2000m, Database(file).Table<Account>().Single(a => a.Name == "Cheque Account").CurrentBalance);
                Assert.Equal(1500m, Database(file).Table<Account>().Single(a => a.Name == "Owner's Capital").CurrentBalance);
            }
        }

        [Fact]
        public void An_identifier_is_read_and_its_description_changed_on_the_identifier_list()
        {
            using (var file = NewFile())
            {
                var view = FromScreensMenu(file, UIViewType.Identifier);
                // The wait ends only when exactly 26 identifiers are listed, so a different count
                // makes the test wait instead of going on.
                WaitFor(() => Rows(view).Count == 26);
                // The name is read from the cell and cast to string; Single requires exactly one
                // identifier named W.
                var row = Grid(view).Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[nameof(UITag.Name)].Value == "W");
                Assert.True(row.Cells[nameof(UITag.Name)].Visible && row.Cells[nameof(UITag.Description)].Visible);
                row.Cells[nameof(UITag.Description)].Value = "Wholesale";
                Press(view, "Record");

                file.Reopen();
                Assert.Equal("Wholesale", Database(file).Table<Tag>().Single(t => t.Name == "W").Description);
            }
        }
    }
}
