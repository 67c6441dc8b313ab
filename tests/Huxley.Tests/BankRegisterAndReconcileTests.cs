/*
 * Exercises bank reconciliation: ticking lines and saving them, reconciling and undoing a
 * reconciliation, matching an imported statement file, preparing bank deposits from undeposited
 * funds, entering bank charges and income, processing remittance advices and reconciling a general
 * journal. Most tests start from Setup, which posts a 110 payment, a 55 receipt and a 20 payment
 * to the bank account, leaving a balance of -75. OpenReconcile opens the reconcile screen for that
 * account with a statement balance and date, then calculates its header. Tests reopen the file and
 * the screen to confirm that ticks, reconciliations and postings were stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Shares the xUnit "Company file" collection, so these tests run one after another with the
    /// other company file tests.
    /// </summary>
    [Collection("Company file")]
    public class BankRegisterAndReconcileTests
    {
        private const int Bank = 1, Expense = 2, Income = 3, Undeposited = 4;
        /// <summary>
        /// The statement date falls after the 110 payment and the 55 receipt but before the 20
        /// payment, so only the first two appear on a reconciliation up to it.
        /// </summary>
        private static readonly DateTime Statement = new DateTime(2026, 12, 10);

        /// <summary>A bank account paying 110 on 1 December and 20 on 20 December, and receiving 55 on 2 December.</summary>
        private static void Setup(OpenCompanyFile file)
        {
            // The accounts must exist before any event is posted to them.
            Accounts(file);
            // The validation results are overwritten by each insert and never checked.
            IEnumerable<IValidationResult> results;
            var payments = file.Context().CreateService<IIntCashPaymentEventService>();
            // No tax codes are used, so each payment and receipt posts its full amount: -110 + 55
            // - 20 leaves the bank at -75.
            payments.InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 110m, DateOccurred = new DateTime(2026, 12, 1), IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = Expense, Amount = 110m } } }, out results);
            payments.InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 20m, DateOccurred = new DateTime(2026, 12, 20), IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = Expense, Amount = 20m } } }, out results);
            file.Context().CreateService<IIntCashReceiptEventService>().InsertItem(new CashReceipt { AccountId = Bank, ReceivedAmount = 55m, DateOccurred = new DateTime(2026, 12, 2), IsTaxInclusive = true, Lines = { new CashReceiptLine { AccountId = Income, Amount = 55m } } }, out results);
        }

        private static void Accounts(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Save();
        }

        private static ReconcileAccountsController OpenReconcile(OpenCompanyFile file, decimal statementBalance, DateTime statementDate)
        {
            var controller = file.Open<ReconcileAccountsController>(UIViewType.Reconcile, new EntityInfo(new object[] { Bank, (decimal?)statementBalance, (DateTime?)statementDate }));
            // Passing true computes the header and list the tests read. After ticking, the tests
            // call it again with false to recalculate the out-of-balance amount.
            controller.CalculateReconcileAccountHeader(true, null);
            return controller;
        }

        [Fact]
        public void Ticked_lines_are_kept_cleared_reconciled_at_the_statement_date_and_shown_so_after_reopening_and_undone()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var reconcile = OpenReconcile(file, -55m, Statement);
                // The two listed lines are the 110 withdrawal and the 55 receipt, whose withdrawal
                // column is 0.
                Assert.Equal(new[] { 110m, 0m }, reconcile.DataList.Select(l => l.WithdrawalAmount));
                reconcile.DataList[0].ClearedCheckState = true;
                reconcile.CalculateReconcileAccountHeader(false, null);
                // With only the 110 ticked, the cleared total of -110 against the -55 statement
                // leaves an out-of-balance of -55.
                Assert.Equal(-55m, reconcile.ReconcileAccountHeader.OutOfBalance);
                // The ticks are saved without reconciling, and the reopened screen shows them
                // still ticked.
                reconcile.UpdateJournalLinesClearStatus();

                file.Reopen();
                reconcile = OpenReconcile(file, -55m, Statement);
                Assert.Equal(new[] { true, false }, reconcile.DataList.Select(l => l.ClearedCheckState));
                reconcile.DataList[1].ClearedCheckState = true;
                reconcile.CalculateReconcileAccountHeader(false, null);
                // With both lines ticked, -110 + 55 equals the -55 statement balance, so nothing
                // is out of balance.
                Assert.Equal(0m, reconcile.ReconcileAccountHeader.OutOfBalance);
                reconcile.Reconcile(Statement);

                file.Reopen();
                // A later statement with -75 (the -55 already reconciled less the 20 payment) is
                // opened after the reconciliation.
                reconcile = OpenReconcile(file, -75m, new DateTime(2026, 12, 31));
                Assert.Equal(Statement, reconcile.ReconcileAccountHeader.LastReconciledDate);
                // Reconciled lines drop out, leaving only the 20 payment, and the calculated
                // statement balance starts from the reconciled -55.
                Assert.Equal(new[] { 20m }, reconcile.DataList.Select(l => l.WithdrawalAmount));
                Assert.Equal(-55m, reconcile.ReconcileAccountHeader.CalculatedStatementBalance);

                // Undoing clears the last reconciled date, but the undone lines stay ticked as
                // cleared, beside the unticked 20.
                reconcile.UndoReconciliation(reconcile.ReconcileAccountHeader.Account);
                file.Reopen();
                reconcile = OpenReconcile(file, -75m, new DateTime(2026, 12, 31));
                Assert.Null(reconcile.ReconcileAccountHeader.LastReconciledDate);
                Assert.Equal(new[] { true, true, false }, reconcile.DataList.Select(l => l.ClearedCheckState));
            }
        }

        [Fact]
        public void A_statement_file_clears_the_lines_it_matches_and_an_unmatched_line_is_matched_to_a_listed_transaction()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var path = System.IO.Path.Combine(file.Folder, "statement.qif");
                // Three QIF records: a 110 withdrawal that matches the first payment, a 55.05
                // deposit that is not exactly the 55 receipt, and a record whose date does not
                // parse.
                System.IO.File.WriteAllText(path, "!Type:Bank\nD01/12/2026\nT-110.00\nPRent\n^\nD03/12/2026\nT55.05\nPDeposit\n^\nDnot a date\nT5\n^\n");
                var reconcile = OpenReconcile(file, -55m, Statement);
                IEnumerable<VALNEVIK.Huxley.API.Services.Banking.IStatementImportResult> results = null;
                // The parsed lines are returned, and the per-record outcomes come back through the
                // ref argument.
                var lines = reconcile.ImportStatement(path, ref results).ToList();
                // Withdrawal is nullable, so a missing value is read as 0. Only the 110 line is a
                // withdrawal.
                Assert.Equal(new[] { 110m, 0m }, lines.Select(l => l.Withdrawal ?? 0m));
                // Only the record with the bad date is rejected, and the other two come back as
                // lines.
                Assert.Equal(1, results.Count(r => r.Type == VALNEVIK.Huxley.API.Services.Banking.ImportResultType.Rejected));

                // The unmatched screen receives the account, the imported lines and a callback
                // that does nothing.
                var unmatched = file.Open<UnmatchedStatementTransactionsController>(UIViewType.UnmatchedStatementTransactions, new EntityInfo(new object[] { reconcile.ReconcileAccountHeader.Account, lines, null, (Action<string>)(a => { }), false }));
                Assert.Equal(2, unmatched.BankStatementLinesList.Count());
                // Matching the first line by hand leaves only the 55.05 deposit unmatched.
                unmatched.MatchBankStatementLine(lines[0]);
                Assert.Single(unmatched.BankStatementLinesUnMatchedList);
                var match = file.Open<MatchTransactionController>(UIViewType.MatchTransaction, new EntityInfo(new object[] { reconcile.ReconcileAccountHeader.Account, lines[1], null }));
                // The statement line's original date is put in the session store before the match
                // screen's offered list is read.
                match.SessionStore.SetDateTime(VALNEVIK.Huxley.UI.Controllers.Base.StoreKeys.UnmodifiedStatementLineTransactionDate, new DateTime(2026, 12, 3));
                // The only transaction offered for the 55.05 line is the 55 receipt, which
                // clearing then ticks on the account.
                var offered = match.JournalTransactionLineList.Single();
                Assert.Equal(55m, offered.DepositAmount);
                Assert.True(unmatched.ClearForReconciliation(offered));

                file.Reopen();
                reconcile = OpenReconcile(file, -55m, Statement);
                // After reopening, both statement-date lines are cleared, and -110 + 55 matches
                // the -55 statement.
                Assert.Equal(new[] { true, true }, reconcile.DataList.Select(l => l.ClearedCheckState));
                Assert.Equal(0m, reconcile.ReconcileAccountHeader.OutOfBalance);
            }
        }

        [Fact]
        public void A_bank_deposit_moves_the_ticked_undeposited_money_into_the_bank_and_leaves_the_rest_waiting()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
                // Receipts posted to this account are what the deposit screen lists for banking.
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = VALNEVIK.Huxley.API.Core.DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
                database.Save();
                IEnumerable<IValidationResult> results;
                var receipts = file.Context().CreateService<IIntCashReceiptEventService>();
                // Two receipts of 100 and 50 wait in undeposited funds.
                receipts.InsertItem(new CashReceipt { AccountId = Undeposited, ReceivedAmount = 100m, DateOccurred = new DateTime(2026, 12, 3), IsTaxInclusive = true, Lines = { new CashReceiptLine { AccountId = Income, Amount = 100m } } }, out results);
                receipts.InsertItem(new CashReceipt { AccountId = Undeposited, ReceivedAmount = 50m, DateOccurred = new DateTime(2026, 12, 4), IsTaxInclusive = true, Lines = { new CashReceiptLine { AccountId = Income, Amount = 50m } } }, out results);

                var deposit = file.Open<PrepareBankDepositController>(UIViewType.BankDeposit, new EntityInfo(EditMode.New));
                // Turning off the worker lets the rows be read straight after the deposit date is
                // set.
                deposit.ViewController.UseWorker = false;
                deposit.DataRecord.DateOccurred = new DateTime(2026, 12, 5);
                var rows = deposit.ViewController.DataView.Cast<UIPrepareBankDepositSummary>().ToList();
                Assert.Equal(new[] { 100m, 50m }, rows.Select(r => r.Amount));
                rows[0].DepositCheckState = true;
                // Ticking a row is not enough on its own here. Its receipt line is also added to
                // the deposit, and the bank account and the 100 amount are set by hand.
                deposit.DataRecord.Lines.Add(rows[0].LinkedCashReceiptLine);
                deposit.DataRecord.Account = new UIAccount(database.Table<Account>().Single(a => a.Id == Bank));
                deposit.DataRecord.ReceivedAmount = 100m;
                deposit.SaveChanges(new[] { deposit.DataRecord });

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The bank moves from -75 to 25 with the 100 deposit, and undeposited funds fall
                // from 150 to 50.
                Assert.Equal(25m, database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(50m, database.Table<Account>().Single(a => a.Id == Undeposited).CurrentBalance);
                // The deposit is the newest cash receipt, so it has the highest Id.
                var stored = database.Table<CashReceipt>().OrderBy(r => r.Id).Last();
                var shown = file.Open<PrepareBankDepositController>(UIViewType.BankDeposit, new EntityInfo(null, stored.Id, EditMode.View));
                // Opened in View mode, the stored deposit shows the single 100 receipt it banked.
                var line = shown.ReadOnlyPrepareBankDeposit.SelectedLineItems.Single();
                Assert.Equal("CR000002", line.EventId);
                Assert.Equal(100m, line.Amount);

                file.Reopen();
                deposit = file.Open<PrepareBankDepositController>(UIViewType.BankDeposit, new EntityInfo(EditMode.New));
                deposit.ViewController.UseWorker = false;
                deposit.DataRecord.DateOccurred = new DateTime(2026, 12, 5);
                // A new deposit offers only the 50 receipt that is still waiting.
                Assert.Equal(new[] { 50m }, deposit.ViewController.DataView.Cast<UIPrepareBankDepositSummary>().Select(r => r.Amount));
            }
        }

        [Fact]
        public void Bank_charges_and_income_entered_from_the_reconciliation_are_recorded_on_the_account_and_a_charge_needs_an_account()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var reconcile = OpenReconcile(file, -55m, Statement);
                // The adjustment screen is opened from the reconciliation with its header, so the
                // fee date defaults to the statement date.
                var adjust = file.Open<BankingAndDepositAdjustmentController>(UIViewType.BankingAndDepositAdjustment, new EntityInfo(new object[] { UIViewType.Reconcile, reconcile.ReconcileAccountHeader }));
                Assert.Equal(Statement, adjust.DataRecord.FeeDateOccurred);
                adjust.DataRecord.FeeAmount = 12.5m;
                // A fee of 12.5 with no expense account set fails validation when saved.
                Assert.Throws<VALNEVIK.Huxley.UI.Framework.Exception.HuxleyUIValidationException>(() => adjust.SaveChanges(new[] { adjust.DataRecord }));
                adjust.DataRecord.ExpenseAccount = new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Expense));
                adjust.DataRecord.IncomeAccount = new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Income));
                adjust.DataRecord.AdjustmentAmount = 3.2m;
                adjust.SaveChanges(new[] { adjust.DataRecord });
                // Saving records the fee as a cash payment, whose id is kept in
                // LastCreatedFeeCPEId.
                Assert.NotNull(adjust.LastCreatedFeeCPEId);

                file.Reopen();
                reconcile = OpenReconcile(file, -55m, Statement);
                // The fee and the income add two rows after the original two: 3.2 as a deposit and
                // 12.5 as a withdrawal.
                Assert.Equal(new[] { 110m, 0m, 0m, 12.5m }, reconcile.DataList.Select(l => l.WithdrawalAmount));
                Assert.Equal(new[] { 0m, 55m, 3.2m, 0m }, reconcile.DataList.Select(l => l.DepositAmount));
                // -75 + 3.2 - 12.5 gives the bank balance of -84.3.
                Assert.Equal(-84.3m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
            }
        }

        [Fact]
        public void Remittance_advices_marked_to_print_or_e_mail_are_listed_by_kind_and_marked_done()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The card's address in slot 1 carries the e-mail address that the e-mail screen
                // shows for each advice.
                database.Table<Card>().Add(new Card { Id = 1, Name = "Harbour Supplies", Addresses = { { 1, new Address { Email = "accounts@harbour.example" } } } });
                // Ordered by Id, the payments are the 110 and then the 20, so the 110 is marked to
                // print and the 20 to e-mail.
                var payments = database.Table<CashPayment>().OrderBy(p => p.Id).ToList();
                payments[0].CardId = 1;
                payments[0].RemittanceStatus = VALNEVIK.Huxley.API.Enums.DocumentAction.Print;
                payments[1].CardId = 1;
                payments[1].RemittanceStatus = VALNEVIK.Huxley.API.Enums.DocumentAction.Email;
                database.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().DefaultRemitEmailSubject = "Remittance advice";
                database.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().DefaultRemitEmailBody = "Your payment is on its way.";
                database.Save();

                // With the EFT filter nothing is listed. Switching to Cheque lists only the 110
                // advice marked to print.
                var printing = file.Open<PrintAdvicesPrintingController>(UIViewType.PrintAdvicesPrinting, new EntityInfo(null, "EFT", EditMode.Edit));
                Assert.Empty(printing.DataList);
                printing.PrintAdvicesFilter.PaymentType = VALNEVIK.Huxley.UI.API.Enums.PaymentTypeFilter.Cheque;
                var advice = Assert.Single(printing.DataList);
                Assert.Equal(110m, advice.Amount);
                advice.Checked = true;
                // Saving the ticked advice writes one PDF into the file's "Company Printed"
                // folder.
                printing.SaveChanges(printing.DataList);
                Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Printed"), "*.pdf"));

                var email = file.Open<PrintAdvicesEmailController>(UIViewType.PrintAdvicesEmail, new EntityInfo(null, "Cheque", EditMode.Edit));
                // Pumps Windows Forms messages and sleeps 10 ms, up to 500 times (about 5
                // seconds), until the e-mail list is filled. If it never fills, the Assert.Single
                // below fails.
                for (var i = 0; i < 500 && (email.DataList == null || !email.DataList.Any()); i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                // The default form and its template are set before any e-mail is sent.
                email.SetDefaultFormForType();
                email.SetFormTemplate();
                var mail = Assert.Single(email.DataList);
                Assert.Equal("accounts@harbour.example", mail.GridEmailAddress);
                mail.Checked = true;
                Assert.True(email.SendEmails());
                // Sending writes one .eml file into the outbox folder, addressed to the card's
                // e-mail.
                Assert.Contains("accounts@harbour.example", System.IO.File.ReadAllText(Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Outbox"), "*.eml"))));

                file.Reopen();
                // Once printed or sent, both payments' remittance status is back to None.
                Assert.All(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<CashPayment>(), p => Assert.Equal(VALNEVIK.Huxley.API.Enums.DocumentAction.None, p.RemittanceStatus));
            }
        }

        [Fact]
        public void A_reconciled_general_journal_counts_as_reconciled_until_the_reconciliation_is_undone()
        {
            using (var file = new OpenCompanyFile())
            {
                // Only the accounts are seeded here, so the journal is the sole entry on the bank
                // account.
                Accounts(file);
                IEnumerable<IValidationResult> results;
                // The journal debits the bank 30 and credits income 30, which leaves a 30 deposit
                // on the reconciliation.
                var journal = file.Context().CreateService<IGeneralAccountingService>().InsertItem(new GeneralJournal { DateOccurred = new DateTime(2026, 12, 5), Memo = "Interest", Lines = { new GeneralJournalLine { AccountId = Bank, Amount = 30m }, new GeneralJournalLine { AccountId = Income, Amount = 30m, IsCredit = true } } }, out results);
                var reconcile = OpenReconcile(file, 30m, Statement);
                reconcile.DataList.Single(l => l.DepositAmount == 30m).ClearedCheckState = true;
                reconcile.Reconcile(Statement);
                var presentation = file.Context().CreateService<VALNEVIK.Huxley.Presentation.API.IPresentationService>();
                // Once reconciled, the journal counts as having a reconciled line.
                Assert.True(presentation.JournalTransactionHasReconciledLineItemByBusinessEventId(journal.Id));

                // The screen's container is reset before the undo is run from the same screen.
                reconcile.ResetContainer();
                reconcile.UndoReconciliation(reconcile.ReconcileAccountHeader.Account);
                // After the undo, the same query reports no reconciled line for the journal.
                Assert.False(presentation.JournalTransactionHasReconciledLineItemByBusinessEventId(journal.Id));
            }
        }
    }
}
