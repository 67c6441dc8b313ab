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
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class BankRegisterAndReconcileTests
    {
        private const int Bank = 1, Expense = 2, Income = 3;
        private static readonly DateTime Statement = new DateTime(2026, 12, 10);

        /// <summary>A bank account paying 110 on 1 December and 20 on 20 December, and receiving 55 on 2 December.</summary>
        private static void Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Save();
            IEnumerable<IValidationResult> results;
            var payments = file.Context().CreateService<IIntCashPaymentEventService>();
            payments.InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 110m, DateOccurred = new DateTime(2026, 12, 1), IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = Expense, Amount = 110m } } }, out results);
            payments.InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 20m, DateOccurred = new DateTime(2026, 12, 20), IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = Expense, Amount = 20m } } }, out results);
            file.Context().CreateService<IIntCashReceiptEventService>().InsertItem(new CashReceipt { AccountId = Bank, ReceivedAmount = 55m, DateOccurred = new DateTime(2026, 12, 2), IsTaxInclusive = true, Lines = { new CashReceiptLine { AccountId = Income, Amount = 55m } } }, out results);
        }

        private static ReconcileAccountsController OpenReconcile(OpenCompanyFile file, decimal statementBalance, DateTime statementDate)
        {
            var controller = file.Open<ReconcileAccountsController>(UIViewType.Reconcile, new EntityInfo(new object[] { Bank, (decimal?)statementBalance, (DateTime?)statementDate }));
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
                Assert.Equal(new[] { 110m, 0m }, reconcile.DataList.Select(l => l.WithdrawalAmount));
                reconcile.DataList[0].ClearedCheckState = true;
                reconcile.CalculateReconcileAccountHeader(false, null);
                Assert.Equal(-55m, reconcile.ReconcileAccountHeader.OutOfBalance);
                reconcile.UpdateJournalLinesClearStatus();

                file.Reopen();
                reconcile = OpenReconcile(file, -55m, Statement);
                Assert.Equal(new[] { true, false }, reconcile.DataList.Select(l => l.ClearedCheckState));
                reconcile.DataList[1].ClearedCheckState = true;
                reconcile.CalculateReconcileAccountHeader(false, null);
                Assert.Equal(0m, reconcile.ReconcileAccountHeader.OutOfBalance);
                reconcile.Reconcile(Statement);

                file.Reopen();
                reconcile = OpenReconcile(file, -75m, new DateTime(2026, 12, 31));
                Assert.Equal(Statement, reconcile.ReconcileAccountHeader.LastReconciledDate);
                Assert.Equal(new[] { 20m }, reconcile.DataList.Select(l => l.WithdrawalAmount));
                Assert.Equal(-55m, reconcile.ReconcileAccountHeader.CalculatedStatementBalance);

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
                System.IO.File.WriteAllText(path, "!Type:Bank\nD01/12/2026\nT-110.00\nPRent\n^\nD03/12/2026\nT55.05\nPDeposit\n^\nDnot a date\nT5\n^\n");
                var reconcile = OpenReconcile(file, -55m, Statement);
                IEnumerable<VALNEVIK.Huxley.API.Services.Banking.IStatementImportResult> results = null;
                var lines = reconcile.ImportStatement(path, ref results).ToList();
                Assert.Equal(new[] { 110m, 0m }, lines.Select(l => l.Withdrawal ?? 0m));
                Assert.Equal(1, results.Count(r => r.Type == VALNEVIK.Huxley.API.Services.Banking.ImportResultType.Rejected));

                var unmatched = file.Open<UnmatchedStatementTransactionsController>(UIViewType.UnmatchedStatementTransactions, new EntityInfo(new object[] { reconcile.ReconcileAccountHeader.Account, lines, null, (Action<string>)(a => { }), false }));
                Assert.Equal(2, unmatched.BankStatementLinesList.Count());
                unmatched.MatchBankStatementLine(lines[0]);
                Assert.Single(unmatched.BankStatementLinesUnMatchedList);
                var match = file.Open<MatchTransactionController>(UIViewType.MatchTransaction, new EntityInfo(new object[] { reconcile.ReconcileAccountHeader.Account, lines[1], null }));
                match.SessionStore.SetDateTime(VALNEVIK.Huxley.UI.Controllers.Base.StoreKeys.UnmodifiedStatementLineTransactionDate, new DateTime(2026, 12, 3));
                var offered = match.JournalTransactionLineList.Single();
                Assert.Equal(55m, offered.DepositAmount);
                Assert.True(unmatched.ClearForReconciliation(offered));

                file.Reopen();
                reconcile = OpenReconcile(file, -55m, Statement);
                Assert.Equal(new[] { true, true }, reconcile.DataList.Select(l => l.ClearedCheckState));
                Assert.Equal(0m, reconcile.ReconcileAccountHeader.OutOfBalance);
            }
        }
    }
}
