/*
 * Checks the screen that gathers payments made into the electronic clearing account and pays them
 * out from a bank account, writing a bank file as it does. Setup seeds a bank account with direct
 * entry details, a clearing account set as the electronic default, and two payments into the
 * clearing account: a bill payment of 30 and a spend money payment of 110. OpenNew opens a new
 * screen with background loading off and that bank account chosen. The tests tick lines, save, and
 * read back the bank file, the balances and the stored payment after reopening, or they ask the
 * controller for its validation results. Browsed finds out which address a button hands to the
 * system by putting a script named after that address first on the search path.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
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
    [Collection("Company file")]
    public class ElectronicPaymentsTests
    {
        /// <summary>
        /// Ids of the three accounts Setup adds, used to find them again.
        /// </summary>
        private const int Bank = 1, Clearing = 2, Expense = 3;

        /// <summary>A bank account that makes bank files, the electronic clearing account linked, and payments of 110 (spend money) and 30 (bill payment) made into it.</summary>
        private static void Setup(OpenCompanyFile file)
        {
            // Message boxes go to the FailingAlert from SaleEntryTests instead of a real window.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account", CreateBankFile = true, BankCode = "BNK", CompanyTradingName = "Harbour Traders", BankAccountName = "Harbour Traders", BankAccountNumber = "123456", BankNumber = "062-000", DirectEntryUserId = "301500" });
            database.Table<Account>().Add(new Account { Id = Clearing, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1180", Name = "Electronic Clearing Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.Electronic, AccountId = Clearing });
            // The bill payment is written straight into the table and dated two days back.
            database.Table<PayBillEvent>().Add(new PayBillEvent { Id = 1, EventId = "BP1", AccountId = Clearing, DateOccurred = DateTime.Today.AddDays(-2), Amount = new MutableAmount { Value = 30m } });
            database.Save();
            IEnumerable<IValidationResult> results;
            // The spend money payment goes through the payment service and not the table, and its
            // validation results are ignored.
            file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = Clearing, PaidAmount = 110m, DateOccurred = DateTime.Today.AddDays(-1), IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = Expense, Amount = 110m } } }, out results);
        }

        private static PrepareElectronicPaymentsController OpenNew(OpenCompanyFile file)
        {
            var screen = file.Open<PrepareElectronicPaymentsController>(UIViewType.TabPrepareElectronicPayments, new EntityInfo(EditMode.New));
            // With the worker off, RefreshDataView fills the list on this thread, so the rows can
            // be read as soon as OpenNew returns.
            screen.ViewController.UseWorker = false;
            screen.ViewController.RefreshDataView();
            // The chosen account is the one with the bank file and direct entry details.
            screen.DataRecord.Account = new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Bank));
            return screen;
        }

        [Fact]
        public void Goto_manage_payment_page_hands_the_online_payments_address_to_the_browser()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // The address comes from the app settings, so the check follows whatever the
                // configuration holds.
                var page = ConfigurationManager.AppSettings["PurplePayHost"];
                // Only the end is compared, because Browsed returns the path of the script that
                // ran, and that path ends with the address.
                Assert.EndsWith(page, Browsed(file, page, () => ViewJoinTests.Press(ScreenReachTests.FromScreensMenu(file, UIViewType.TabPrepareElectronicPayments), "Goto Manage Payment Page")));
            }
        }

        /// <summary>The address the browser was handed while opening: Mono opens an address by running the program of that name on the path first, here one that notes it was opened.</summary>
        internal static string Browsed(OpenCompanyFile file, string address, Action open)
        {
            var browser = Path.Combine(file.Folder, "browser");
            // The address becomes a path under the folder, so an address containing slashes makes
            // nested folders, which are created on the next line.
            var page = browser + "/" + address;
            var opened = Path.Combine(file.Folder, "opened");
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            // The script writes the path it was run by into the opened file, which is how the test
            // learns what was launched.
            File.WriteAllText(page, "#!/bin/sh\necho \"$0\" > '" + opened + "'\n");
            // Made executable so it can be run from the search path.
            Process.Start("chmod", "+x '" + page + "'").WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Put first on the search path so it wins over any real program of that name.
            Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
            try
            {
                open();
                // Waits for the script to have run, because the launch may not finish before open
                // returns.
                ViewJoinTests.WaitFor(() => File.Exists(opened));
            }
            finally
            {
                // The search path is restored even when open or the wait throws, so later tests
                // see the usual one.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // Trim drops the newline that echo adds.
            return File.ReadAllText(opened).Trim();
        }

        [Fact]
        public void A_payment_ticked_is_paid_from_the_bank_with_its_bank_file_and_gone_from_the_list_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var screen = OpenNew(file);
                var rows = screen.ViewController.DataView.Cast<UIPrepareElectronicPaymentSummary>().ToList();
                // 30 and 110 are the two payments Setup made into the clearing account.
                Assert.Equal(new[] { 30m, 110m }, rows.Select(r => r.Amount));
                // Ticking a row takes three steps: a line is made from it, linked back to the row,
                // and added to the record. Only the 110 payment is ticked.
                var line = screen.GetNewElectronicPaymentLine(rows[1]);
                rows[1].LinkedLine = line;
                screen.DataRecord.Lines.Add(line);
                screen.BankFilePath = Path.Combine(file.Folder, "payments.txt");
                screen.SaveChanges(new[] { screen.DataRecord });

                var bankFile = File.ReadAllLines(screen.BankFilePath);
                // The header line carries the bank account's direct entry details, then today's
                // date as year, month and day.
                Assert.Equal("H,BNK,Harbour Traders,301500,062-000,123456," + DateTime.Today.ToString("yyyyMMdd"), bankFile[0]);
                // The third line is the one ticked payment, shown with two decimal places.
                Assert.Equal("T,1,110.00", bankFile[2]);

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The bank pays out the 110, and the clearing account comes back to 0.
                Assert.Equal(-110m, database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Clearing).CurrentBalance);
                var stored = database.Table<CashPayment>().Single(p => p.AccountId == Bank);
                Assert.Equal("EP000001", stored.EventId);
                // A new screen lists only the unpaid 30, so the paid 110 is gone.
                Assert.Equal(new[] { 30m }, OpenNew(file).ViewController.DataView.Cast<UIPrepareElectronicPaymentSummary>().Select(r => r.Amount));

                // Opened on the stored payment by its Id, the screen lists only the line that
                // payment covered.
                var shown = file.Open<PrepareElectronicPaymentsController>(UIViewType.ProcessPayment_PrepareElectronicPayments, new EntityInfo(null, stored.Id, EditMode.OpenExistingEntity));
                shown.ViewController.UseWorker = false;
                shown.ViewController.RefreshDataView();
                Assert.Equal(new[] { 110m }, shown.ViewController.DataView.Cast<UIPrepareElectronicPaymentSummary>().Select(r => r.Amount));
            }
        }

        [Fact]
        public void A_payment_with_nothing_ticked_or_incomplete_direct_entry_details_is_refused_and_a_past_processing_date_warned()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var screen = OpenNew(file);
                // With no line ticked, validation returns an error.
                Assert.Contains(screen.ProcessValidationWarnings(), r => r.Severity == Severity.Error);

                var row = screen.ViewController.DataView.Cast<UIPrepareElectronicPaymentSummary>().First();
                screen.DataRecord.Lines.Add(screen.GetNewElectronicPaymentLine(row));
                // One ticked line dated today gives no results at all.
                Assert.Empty(screen.ProcessValidationWarnings());
                screen.DataRecord.DateOccurred = DateTime.Today.AddDays(-3);
                var warnings = screen.ProcessValidationWarnings().ToList();
                // A date three days back only warns: there must be results, and every one must be
                // a warning, with no error.
                Assert.True(warnings.Any() && warnings.All(r => r.Severity == Severity.Warning));

                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The user id is cleared on the account row without saving, and the next
                // validation already refuses it.
                database.Table<Account>().Single(a => a.Id == Bank).DirectEntryUserId = null;
                Assert.Contains(screen.ProcessValidationWarnings(), r => r.Severity == Severity.Error);
            }
        }
    }
}
