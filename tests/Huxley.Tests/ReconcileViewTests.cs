/*
 * Drives the bank reconcile screen end to end against a company file. Setup records a 110 spend
 * money and a 55 receipt in the cheque account. OpenReconcile opens the screen and fills in the
 * account, statement date and balance, and small helpers find fields, the grid and buttons by
 * their visible text. Each test then ticks, presses or imports through the real controls and
 * checks the controller's DataList and header, reopening the file to prove what was saved. The
 * statement balance of -55 is what both lines net to: 0 - 110 + 55.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ReconcileViewTests
    {
        /// <summary>
        /// Record ids, used both as the accounts' Id and in the transaction lines that post to
        /// them.
        /// </summary>
        private const int PettyCash = 1, Bank = 2, Expense = 3, Income = 4;
        private static readonly DateTime Statement = new DateTime(2026, 12, 10);

        /// <summary>A spend money of 110 on 1 December and a deposit of 55 on 2 December in the cheque account (not the first bank account).</summary>
        private static void Setup(OpenCompanyFile file)
        {
            // Any message box now throws, so a prompt raised by the screens fails the test instead
            // of waiting for a click.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = PettyCash, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1100", Name = "Petty Cash" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            // The accounts go straight into the table and are saved; the payment and receipt below
            // go through the services so they post to them.
            database.Save();
            // The validation results of both inserts are not checked; the later assertions on
            // DataList show whether they were recorded.
            IEnumerable<IValidationResult> results;
            file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 110m, DateOccurred = new DateTime(2026, 12, 1), IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = Expense, Amount = 110m } } }, out results);
            file.Context().CreateService<IIntCashReceiptEventService>().InsertItem(new CashReceipt { AccountId = Bank, ReceivedAmount = 55m, DateOccurred = new DateTime(2026, 12, 2), IsTaxInclusive = true, Lines = { new CashReceiptLine { AccountId = Income, Amount = 55m } } }, out results);
        }

        /// <summary>Opens the reconcile screen as the command centre does, then chooses the cheque account and types the statement's date and balance.</summary>
        private static GenericView OpenReconcile(OpenCompanyFile file, decimal statementBalance)
        {
            file.Open<ReconcileAccountsController>(UIViewType.Reconcile);
            var view = (GenericView)file.Presenter.GetOpenFormOfType(UIViewType.Reconcile);
            var account = (ComboBox)Field(view, "Account");
            // Picks the first item whose text contains the account name; if none matches,
            // FindIndex gives -1, which leaves no account selected.
            account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().Contains("Cheque Account"));
            ((DateTimePicker)Field(view, "Bank Statement Date")).Value = Statement;
            Field(view, "New Statement Balance").Text = statementBalance.ToString();
            return view;
        }

        private static Control Field(Control view, string label)
        {
            var fields = view.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<TableLayoutPanel>()).Single();
            // Returns the control just after the label in the layout's Controls collection, so
            // each input must be added right after its label; Single throws unless there is
            // exactly one such layout and one such label.
            return fields.Controls[fields.Controls.IndexOf(fields.Controls.OfType<Label>().Single(l => l.Text == label)) + 1];
        }

        private static DataGridView Grid(Control view)
        {
            // Only direct children of the view are searched, and Single throws if there is no grid
            // or more than one.
            return view.Controls.OfType<DataGridView>().Single();
        }

        private static void Press(Control control, string text)
        {
            // Looks two levels down, at buttons inside the view's child containers, and matches
            // the exact caption; PerformClick runs the handler before returning, so its effects
            // can be asserted at once.
            control.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).Single(b => b.Text == text).PerformClick();
        }

        private static ReconcileAccountsController Reconcile(GenericView view)
        {
            return (ReconcileAccountsController)view.Controller;
        }

        [Fact]
        public void Lines_ticked_on_the_reconcile_screen_are_reconciled_at_the_statement_date_and_undone_uncleared_by_its_buttons()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var view = OpenReconcile(file, -55m);
                var grid = Grid(view);
                // The spend money shows as a 110 withdrawal and the receipt as 0, in date order.
                Assert.Equal(new[] { 110m, 0m }, Reconcile(view).DataList.Select(l => l.WithdrawalAmount));
                ((DateTimePicker)Field(view, "Bank Statement Date")).Value = new DateTime(2026, 12, 1);
                // With the statement date moved back to the spend money's day, the later receipt
                // drops out and one row is left; the date is then put back so both lines are
                // listed again.
                Assert.Equal(1, grid.Rows.Count);
                ((DateTimePicker)Field(view, "Bank Statement Date")).Value = Statement;
                // Ticking the cleared cell of every row clears both lines, whose net of -55
                // matches the statement balance typed in.
                foreach (DataGridViewRow row in grid.Rows)
                {
                    row.Cells[nameof(UIReconcileTransactionJournalLineSummary.ClearedCheckState)].Value = true;
                }
                Press(view, "Calculate");
                // Calculate fills Out Of Balance: -55 on the statement against -55 cleared gives
                // 0.
                Assert.Equal(0m, decimal.Parse(Field(view, "Out Of Balance").Text));
                Press(view, "Reconcile");
                // Reconciled lines are no longer offered for reconciling.
                Assert.Empty(Reconcile(view).DataList);

                file.Reopen();
                // After reopening, nothing is left to reconcile, and the header keeps the
                // statement date and balance that were reconciled.
                view = OpenReconcile(file, -55m);
                Assert.Empty(Reconcile(view).DataList);
                Assert.Equal(Statement, Reconcile(view).ReconcileAccountHeader.LastReconciledDate);
                Assert.Equal(-55m, Reconcile(view).ReconcileAccountHeader.CalculatedStatementBalance);

                // Undoing clears the last reconciled date, and both lines are listed again.
                Press(view, "Undo Reconciliation");
                Assert.Null(Reconcile(view).ReconcileAccountHeader.LastReconciledDate);
                Assert.Equal(2, Grid(view).Rows.Count);

                file.Reopen();
                view = OpenReconcile(file, -55m);
                // The undo is saved: after another reopen both lines come back unticked.
                Assert.Equal(new[] { false, false }, Reconcile(view).DataList.Select(l => l.ClearedCheckState));
            }
        }

        [Fact]
        public void The_adjustments_screen_opens_on_the_statement_date_and_its_bank_charge_is_listed_once_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var view = OpenReconcile(file, -55m);
                // The adjustments screen opened from here takes the typed statement date as its
                // fee date.
                Press(view, "Bank Adjustments");
                var adjustView = (GenericView)file.Presenter.GetOpenFormOfType(UIViewType.BankingAndDepositAdjustment);
                var adjust = (BankingAndDepositAdjustmentController)adjustView.Controller;
                Assert.Equal(Statement, adjust.DataRecord.FeeDateOccurred);
                adjust.DataRecord.FeeAmount = 12.5m;
                // The expense account is wrapped from the stored Rent account so the fee posts
                // there.
                adjust.DataRecord.ExpenseAccount = new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Expense));
                Press(adjustView, "Record");

                // After Record, the open reconcile list already holds the 12.5 fee as a third
                // withdrawal, without the screen being reopened.
                Assert.Equal(new[] { 110m, 0m, 12.5m }, Reconcile(view).DataList.Select(l => l.WithdrawalAmount));
                Assert.Equal(3, Grid(view).Rows.Count);
            }
        }

        [Fact]
        public void A_statement_got_on_the_screen_clears_what_it_matches_and_its_other_line_is_matched_by_hand()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var path = System.IO.Path.Combine(file.Folder, "statement.qif");
                // A QIF bank statement with two records: a 110 withdrawal on the spend money's
                // day, and a 55.05 deposit a day after the receipt, which no recorded line matches
                // exactly.
                System.IO.File.WriteAllText(path, "!Type:Bank\nD01/12/2026\nT-110.00\nPRent\n^\nD03/12/2026\nT55.05\nPDeposit\n^\n");
                var view = OpenReconcile(file, -55m);
                view.GetStatement(path);
                // Only the spend money is cleared by the import; the 55 receipt is left unticked.
                Assert.Equal(new[] { true, false }, Reconcile(view).DataList.Select(l => l.ClearedCheckState));

                var unmatchedView = (GenericView)file.Presenter.GetOpenFormOfType(UIViewType.UnmatchedStatementTransactions);
                var unmatchedGrid = Grid(unmatchedView);
                // Picks the second statement row, the 55.05 deposit; the current cell must be a
                // visible one, because the grid refuses a hidden cell.
                unmatchedGrid.CurrentCell = unmatchedGrid.Rows[1].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(unmatchedView, "Match Transaction");
                var matchView = (GenericView)file.Presenter.GetOpenFormOfType(UIViewType.MatchTransaction);
                // Only one recorded line is offered to match it, the 55 receipt.
                Assert.Equal(1, Grid(matchView).Rows.Count);
                Press(matchView, "Match");
                Assert.Equal(1, unmatchedGrid.Rows.Count);
                unmatchedView.Close();

                // Once the unmatched screen is closed, the hand-matched receipt is ticked on the
                // reconcile screen too.
                Assert.Equal(new[] { true, true }, Reconcile(view).DataList.Select(l => l.ClearedCheckState));
            }
        }
    }
}
