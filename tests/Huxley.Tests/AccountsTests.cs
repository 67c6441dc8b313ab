/*
 * Runs the accounting screens against a company file, end to end. Each test seeds rows straight
 * into the database through Setup, then drives a controller the way the screen would. It gets the
 * controller either from file.Open with a view type or from OpenScreen, which builds and
 * initializes one itself. Then it calls file.Reopen() and checks the stored rows or a reloaded
 * list screen, so a value kept only in memory would fail the test. List screens are polled with
 * WaitFor until their DataList fills before any assertion reads them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.UI.Controllers.AccountRegisters;
using VALNEVIK.Huxley.UI.Controllers.Budgets;
using VALNEVIK.Huxley.UI.Controllers.CreditTerms;
using VALNEVIK.Huxley.UI.Controllers.Currency;
using VALNEVIK.Huxley.UI.Controllers.CustomLists;
using VALNEVIK.Huxley.UI.Model.Components.Budget;
using VALNEVIK.Huxley.UI.Controllers.Jobs;
using VALNEVIK.Huxley.UI.Controllers.Locations;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Controllers.TaxCodes;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, so they don't
    /// compete for the company file.
    /// </summary>
    [Collection("Company file")]
    public class AccountsTests
    {
        /// <summary>
        /// Fixed ids let tests address the seeded accounts without a lookup. Bank and Savings are
        /// both bank-subtype asset accounts, which gives the transfer test two bank accounts. Sales
        /// is the revenue account used on the credit side of journals.
        /// </summary>
        private const int Bank = 1, Savings = 2, Sales = 3;

        /// <summary>
        /// Writes the three accounts directly into the active database, bypassing the services, and
        /// saves them so controllers opened later can read them. The database is returned so a
        /// caller can change balances or add rows and call Save again before opening any screen.
        /// </summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Savings, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1120", Name = "Savings Account" });
            database.Table<Account>().Add(new Account { Id = Sales, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Save();
            return database;
        }

        /// <summary>
        /// Reads the account from whichever database is active at the moment of the call, so a call
        /// made after file.Reopen() sees the reopened file rather than the objects edited earlier.
        /// Single throws when no row or more than one row has the id.
        /// </summary>
        private static Account Stored(OpenCompanyFile file, int id) =>
            ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == id);

        /// <summary>
        /// Used for controllers that are not opened through file.Open. The controller is built with
        /// its parameterless constructor and given a context made for its own type. A null
        /// entityInfo becomes EntityInfo.Empty, which the budget and custom-list-names screens use
        /// because they open no single record. Callers dispose the result with using.
        /// </summary>
        private static T OpenScreen<T>(OpenCompanyFile file, EntityInfo entityInfo = null) where T : class, IController, new()
        {
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo ?? EntityInfo.Empty);
            return controller;
        }

        /// <summary>
        /// Polls at most 500 times with a 10 ms sleep, so roughly five seconds plus event handling.
        /// Application.DoEvents pumps the WinForms message queue so work posted to this thread can
        /// run while the test waits. A timeout does not fail here: the loop just ends, and the
        /// assertion that follows fails instead.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void An_account_entered_on_its_screen_is_listed_after_reopening_and_can_be_edited()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // New mode with no id opens a blank account record for entry.
                using (var detail = OpenScreen<AccountController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    detail.DataRecord.AccountType = AccountType.Expense;
                    detail.DataRecord.AccountNumber = "6200";
                    detail.DataRecord.AccountName = "Rent";
                    detail.SaveChanges(new[] { detail.DataRecord });
                }

                // Reopening makes the list below load from the saved file, not from the
                // controller's record.
                file.Reopen();
                var list = file.Open<AccountListController>(UIViewType.AccountList);
                // Four rows are expected: the three seeded accounts plus Rent.
                WaitFor(() => list.DataList != null && list.DataList.Count == 4);
                var row = list.DataList.Single(a => a.BusinessObject.Name == "Rent");
                // An expense account numbered 6200 must be listed with the identifier 6-6200.
                Assert.Equal("6-6200", row.BusinessObject.Identifier);

                // Edit mode with the id taken from the list row loads the stored account, so the
                // name check proves that the edit screen reads it back.
                using (var detail = OpenScreen<AccountController>(file, new EntityInfo(null, row.BusinessObject.Id, EditMode.Edit)))
                {
                    Assert.Equal("Rent", detail.DataRecord.AccountName);
                    detail.DataRecord.AccountName = "Office Rent";
                    detail.SaveChanges(new[] { detail.DataRecord });
                }
                file.Reopen();
                Assert.Equal("Office Rent", Stored(file, row.BusinessObject.Id).Name);
            }
        }

        [Fact]
        public void An_account_with_a_balance_is_not_deleted_and_one_without_is()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Only Bank gets a non-zero balance, so the test can tell the refused delete apart
                // from the allowed one.
                database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance = 50m;
                database.Save();
                var list = file.Open<AccountListController>(UIViewType.AccountList);
                WaitFor(() => list.DataList != null && list.DataList.Count == 3);

                // ThrowsAny accepts any exception type, so the test only requires that deleting an
                // account with a balance fails.
                Assert.ThrowsAny<Exception>(() => list.DeleteItem(list.DataList.Single(a => a.BusinessObject.Id == Bank)));
                // Sales still has a zero balance, so its delete must succeed.
                list.DeleteItem(list.DataList.Single(a => a.BusinessObject.Id == Sales));

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // After reopening, only Bank and Savings remain. This proves the refused delete
                // left Bank in place and the allowed one removed Sales from the file.
                Assert.Equal(new[] { Bank, Savings }, database.Table<Account>().Select(a => a.Id).OrderBy(i => i));
            }
        }

        /// <summary>
        /// Adds one line through the journal's Lines collection. A credit value of false makes the
        /// line a debit.
        /// </summary>
        private static void Line(UIGeneralAccountingEvent journal, int accountId, decimal amount, bool credit)
        {
            var line = (UIGeneralAccountingEventLine)journal.Lines.AddNew();
            line.AccountId = accountId;
            line.Amount = amount;
            line.IsCredit = credit;
        }

        [Fact]
        public void A_balanced_journal_posts_to_both_accounts_and_an_unbalanced_one_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
                journal.DataRecord.Memo = "Cash sales";
                // A debit of 200 to Bank and a credit of 200 to Sales balance to zero, so the
                // journal can be saved.
                Line(journal.DataRecord, Bank, 200m, false);
                Line(journal.DataRecord, Sales, 200m, true);
                journal.SaveChanges(new[] { journal.DataRecord });

                file.Reopen();
                // Both balances must show 200 after reopening: the debit raises the asset account
                // and the credit raises the revenue account.
                Assert.Equal(200m, Stored(file, Bank).CurrentBalance);
                Assert.Equal(200m, Stored(file, Sales).CurrentBalance);

                var unbalanced = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
                // A debit of 100 against a credit of 90 leaves the journal 10 out of balance,
                // which SaveChanges must refuse.
                Line(unbalanced.DataRecord, Bank, 100m, false);
                Line(unbalanced.DataRecord, Sales, 90m, true);
                Assert.ThrowsAny<Exception>(() => unbalanced.SaveChanges(new[] { unbalanced.DataRecord }));
                // Read without reopening: the refused save must not have touched Bank's balance.
                Assert.Equal(200m, Stored(file, Bank).CurrentBalance);
                // Exactly one journal row proves that the unbalanced journal was not stored.
                Assert.Single(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>());
            }
        }

        [Fact]
        public void Money_transferred_between_accounts_moves_their_balances()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Bank starts at 500 so the transfer has funds to move, while Savings starts at
                // zero.
                database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance = 500m;
                database.Save();
                // The lookup service supplies account lookups, which the transfer record's From
                // and To fields take wrapped in UIAccountLookup.
                var lookups = file.Context().CreateService<IPresentationLookupService>();
                var transfer = file.Open<TransferMoneyController>(UIViewType.TransferMoney, new EntityInfo(EditMode.New));
                transfer.DataRecord.AccountFrom = new UIAccountLookup(lookups.GetAccountLookupById(Bank));
                transfer.DataRecord.AccountTo = new UIAccountLookup(lookups.GetAccountLookupById(Savings));
                transfer.DataRecord.Amount = 120m;
                transfer.SaveChanges(new[] { transfer.DataRecord });

                file.Reopen();
                // A transfer of 120 out of 500 leaves 380 on Bank and 0 + 120 = 120 on Savings.
                Assert.Equal(380m, Stored(file, Bank).CurrentBalance);
                Assert.Equal(120m, Stored(file, Savings).CurrentBalance);
            }
        }

        [Fact]
        public void Tax_codes_jobs_and_locations_entered_are_listed_after_reopening_and_a_repeated_tax_code_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                using (var taxCode = OpenScreen<TaxCodeController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    taxCode.DataRecord.Code = "GST";
                    taxCode.DataRecord.Description = "Goods and services tax";
                    taxCode.DataRecord.Rate = 10m;
                    taxCode.SaveChanges(new[] { taxCode.DataRecord });
                }
                using (var job = OpenScreen<JobController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    job.DataRecord.JobNumber = "J100";
                    job.DataRecord.JobName = "Harbour fit-out";
                    job.SaveChanges(new[] { job.DataRecord });
                }
                // Unlike the tax code and job screens, the location screen is opened through
                // file.Open and is not disposed.
                var location = file.Open<LocationController>(UIViewType.Location, new EntityInfo(null, null, EditMode.New));
                location.DataRecord.LocationID = "WH1";
                location.DataRecord.LocationName = "Warehouse";
                location.SaveChanges(new[] { location.DataRecord });

                file.Reopen();
                var taxCodes = file.Open<TaxCodeListController>(UIViewType.TaxCodeList);
                // Count > 0 is only the wait condition. Single then requires exactly one tax code,
                // so a duplicate row would fail here.
                WaitFor(() => taxCodes.DataList != null && taxCodes.DataList.Count > 0);
                Assert.Equal(10m, taxCodes.DataList.Single().BusinessObject.Rate);
                var jobs = file.Open<JobListController>(UIViewType.JobList);
                WaitFor(() => jobs.DataList != null && jobs.DataList.Count > 0);
                Assert.Equal("Harbour fit-out", jobs.DataList.Single().BusinessObject.Name);
                var locations = file.Open<LocationListController>(UIViewType.LocationList);
                WaitFor(() => locations.DataList != null && locations.DataList.Count > 0);
                // Contains only requires the Warehouse row to be present, so other location rows
                // may also be listed.
                Assert.Contains(locations.DataList, l => l.BusinessObject.Name == "Warehouse");

                // The repeated code GST is given a different rate and must still be refused, so
                // the refusal depends on the code alone.
                using (var repeated = OpenScreen<TaxCodeController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    repeated.DataRecord.Code = "GST";
                    repeated.DataRecord.Rate = 15m;
                    Assert.ThrowsAny<Exception>(() => repeated.SaveChanges(new[] { repeated.DataRecord }));
                }
            }
        }

        [Fact]
        public void An_account_is_not_combined_with_itself_and_combining_moves_the_balance_to_the_kept_account()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Bank 70 and Savings 30 give a combined balance of 100 to check for.
                database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance = 70m;
                database.Table<Account>().Single(a => a.Id == Savings).CurrentBalance = 30m;
                database.Save();
                var accounts = file.Context().CreateService<IAccountService>();
                using (var combine = OpenScreen<CombineAccountsController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    combine.DataRecord.PrimaryAccount = new UIAccount(accounts.GetItemById(Bank));
                    // Choosing Bank as both the primary and the secondary account must make the
                    // save throw before any real combining is tried.
                    combine.DataRecord.SecondaryAccount = new UIAccount(accounts.GetItemById(Bank));
                    Assert.ThrowsAny<Exception>(() => combine.SaveChanges(new[] { combine.DataRecord }));
                    combine.DataRecord.SecondaryAccount = new UIAccount(accounts.GetItemById(Savings));
                    // Bank stays as the kept primary account and Savings is the secondary one
                    // merged into it.
                    combine.SaveChanges(new[] { combine.DataRecord });
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The kept account must hold 70 + 30 = 100, and the Savings row must be gone from
                // the file.
                Assert.Equal(100m, Stored(file, Bank).CurrentBalance);
                Assert.DoesNotContain(database.Table<Account>(), a => a.Id == Savings);
            }
        }

        [Fact]
        public void A_posted_journal_shows_in_the_account_register_of_its_month()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
                Line(journal.DataRecord, Bank, 75m, false);
                Line(journal.DataRecord, Sales, 75m, true);
                journal.SaveChanges(new[] { journal.DataRecord });
                // No date is set on the journal, so the test takes whatever date the saved record
                // carries and looks up the register for that month.
                var date = journal.DataRecord.DateOccurred;

                file.Reopen();
                var info = new EntityInfo(null, Bank, EditMode.Edit);
                using (var detail = OpenScreen<AccountController>(file, info))
                using (var registers = new AccountRegistersController())
                {
                    // The registers controller shares the detail screen's context and the same
                    // EntityInfo, and it gets the loaded account record directly.
                    registers.InitializeController(detail.Context, info);
                    registers.Account = detail.DataRecord;
                    // Entries flagged IsPeriod13 are excluded so that Single matches just the
                    // ordinary entry for the journal's year and month.
                    var month = registers.AccountRegisters.Single(r => r.Year == date.Year && r.Month == date.Month && !r.IsPeriod13);
                    // Bank started at zero, so the 75 debit is both the month's activity and its
                    // closing balance.
                    Assert.Equal(75m, month.Activity);
                    Assert.Equal(75m, month.Balance);
                }
            }
        }

        [Fact]
        public void Bas_information_chosen_is_kept_in_the_file()
        {
            using (var file = new OpenCompanyFile())
            {
                // Edit mode with no id opens the file's single BAS information record.
                using (var bas = OpenScreen<BASInformationController>(file, new EntityInfo(null, null, EditMode.Edit)))
                {
                    bas.DataRecord.GSTReportingFreq = BASGSTReportinFreq.Quarterly;
                    bas.DataRecord.HasFBTObligations = true;
                    bas.SaveChanges(new[] { bas.DataRecord });
                }

                // Reopening and opening a new screen shows that both choices were written to the
                // file, not just kept on the first controller.
                file.Reopen();
                using (var bas = OpenScreen<BASInformationController>(file, new EntityInfo(null, null, EditMode.Edit)))
                {
                    Assert.Equal(BASGSTReportinFreq.Quarterly, bas.DataRecord.GSTReportingFreq);
                    Assert.True(bas.DataRecord.HasFBTObligations);
                }
            }
        }
    
        [Fact]
        public void A_budget_entered_for_an_account_is_read_back_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                using (var budgets = OpenScreen<AccountBudgetController>(file))
                {
                    // Sales is a revenue account, so it appears under the profit and loss filter
                    // for the current financial year.
                    budgets.SetFilter(BudgetFinancialYear.Current, SystemAccountType.ProfitAndLoss);
                    WaitFor(() => budgets.DataList != null && budgets.DataList.Count > 0);
                    var sales = budgets.DataList.Single(a => a.BusinessObject.Id == Sales);
                    sales.Period1 = 500m;
                    sales.Period2 = 250m;
                    // Budgets are saved with SaveBudget, not with SaveChanges as on other screens.
                    budgets.SaveBudget();
                }

                file.Reopen();
                using (var budgets = OpenScreen<AccountBudgetController>(file))
                {
                    budgets.SetFilter(BudgetFinancialYear.Current, SystemAccountType.ProfitAndLoss);
                    WaitFor(() => budgets.DataList != null && budgets.DataList.Count > 0);
                    var sales = budgets.DataList.Single(a => a.BusinessObject.Id == Sales);
                    Assert.Equal(500m, sales.Period1);
                    // The total must be the sum of the periods entered: 500 + 250 = 750.
                    Assert.Equal(750m, sales.Total);
                }
            }
        }

        [Fact]
        public void Currencies_and_custom_list_values_entered_are_listed_and_a_repeated_value_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Seeds customer custom list 1, named Region, for the value screen below to add
                // to.
                database.Table<CustomList>().Add(new CustomList { Id = 1, Type = CustomListType.Customer, Index = 1, Name = "Region" });
                database.Save();
                using (var currency = OpenScreen<CurrencyController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    currency.DataRecord.Code = "NZD";
                    currency.DataRecord.ManualExchangeRate = 1.1m;
                    currency.SaveChanges(new[] { currency.DataRecord });
                }
                // The list id 1 and the text North are passed in the EntityInfo. The record is
                // saved without any field being set, so the stored value comes from these
                // arguments.
                using (var value = OpenScreen<CustomListsValueController>(file, new EntityInfo(null, null, EditMode.New, 1, "North")))
                {
                    value.SaveChanges(new[] { value.DataRecord });
                }

                file.Reopen();
                var currencies = file.Open<CurrencyListController>(UIViewType.CurrencyList);
                WaitFor(() => currencies.DataList != null && currencies.DataList.Count > 0);
                Assert.Contains(currencies.DataList, c => c.BusinessObject.Code == "NZD");
                using (var values = OpenScreen<CustomListsValueController>(file, new EntityInfo(null, null, EditMode.New, 1, "North")))
                {
                    // Filtering to the Region list must show exactly one value, North.
                    values.FilterCustomList = values.GetCustomListsByType(CustomListType.Customer).Single(l => l.Name == "Region");
                    Assert.Equal(new[] { "North" }, values.DataList.Select(v => v.Name));
                    // Saving North into the same list again must be refused.
                    Assert.ThrowsAny<Exception>(() => values.SaveChanges(new[] { values.DataRecord }));
                }
            }
        }
    
        [Fact]
        public void A_custom_list_renamed_on_the_names_screen_keeps_its_name_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                // No Setup call: this screen needs no accounts.
                using (var names = OpenScreen<CustomListsFieldsandNamesController>(file))
                {
                    // Renames the first customer custom list shown on the screen. SaveAll then
                    // writes the change.
                    names.FlatDataRecord.CustomerCustomLists.First().Name = "Region";
                    names.SaveAll();
                }

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Exactly one customer list may carry the new name after reopening.
                Assert.Single(database.Table<CustomList>(), l => l.Name == "Region" && l.Type == CustomListType.Customer);
            }
        }
    
        [Fact]
        public void Deleting_a_recorded_journal_takes_its_lines_off_the_balances()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
                Line(journal.DataRecord, Bank, 60m, false);
                Line(journal.DataRecord, Sales, 60m, true);
                journal.SaveChanges(new[] { journal.DataRecord });
                // The only journal row is the one just saved, and its id is used to reopen it for
                // editing.
                var id = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>().Single().Id;

                file.Reopen();
                var stored = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, id, EditMode.Edit));
                // The journal is deleted from an edit screen opened on the reopened file, so the
                // delete works on stored data.
                stored.DeleteItem(stored.DataRecord);

                file.Reopen();
                // Deleting must reverse both 60 lines, taking each balance back to zero, and it
                // must leave no journal row behind.
                Assert.Equal(0m, Stored(file, Bank).CurrentBalance);
                Assert.Equal(0m, Stored(file, Sales).CurrentBalance);
                Assert.Empty(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>());
            }
        }

        [Fact]
        public void The_activity_statement_file_holds_the_months_gst_of_recorded_sales_and_purchases_and_a_purged_year_is_refused()
        {
            // The output folder is the user's documents base folder joined with the value of
            // BASLinkController's private static field ProductFolder, read by reflection. GetValue
            // is given null because the field is static.
            var folder = System.IO.Path.Combine(VALNEVIK.Huxley.Utilities.FileSystem.PathUtils.GetUserDocumentsBaseFolder(false), (string)typeof(VALNEVIK.Huxley.UI.Controllers.Accounts.BASLinkController).GetField("ProductFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
            // Records whether the folder already existed, so the finally block removes it only
            // when this test created it.
            var made = !System.IO.Directory.Exists(folder);
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // A tax code of 10 that posts both collected and paid tax to Sales.
                database.Table<TaxCode>().Add(new TaxCode { Id = 1, Code = "GST", Rate = 10, CollectedAccountId = Sales, PaidAccountId = Sales });
                // The default receivable and payable accounts, together with the customer and
                // supplier cards, are seeded so that the sale and the bill below can be inserted.
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Bank });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Savings });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                database.Save();
                var session = file.Context();
                // Both transactions are dated from the start of the financial year, so they land
                // in its second month whatever that start is.
                var start = database.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().StartOfFinancialYear;
                var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
                sale.CardId = 1;
                // The sale falls three days into the year's second month and the bill on its first
                // day, so both fall in the same month.
                sale.DateOccurred = start.AddMonths(1).AddDays(3);
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 100m, TaxAmount = 10m, AccountId = Sales, TaxCodeId = 1 });
                // The sale and the bill are inserted through the services rather than through
                // screens.
                session.CreateService<ISaleEventService>().InsertItem(sale, out _);
                var bill = (PurchaseEvent)session.CreateService<IIntPurchaseEventService>().GetNewItem();
                bill.CardId = 2;
                bill.DateOccurred = start.AddMonths(1);
                bill.Lines.Add(new PurchaseLine { Description = "Freight", Amount = 50m, TaxAmount = 5m, AccountId = Sales, TaxCodeId = 1 });
                session.CreateService<IIntPurchaseEventService>().InsertItem(bill, out _);
                file.Reopen();

                try
                {
                    using (var bas = OpenScreen<BASLinkController>(file))
                    {
                        var options = bas.GetOptions();
                        options.GSTAccountingBasis = BASAccountingBasis.Accruals;
                        // With the accruals basis and the default GST option, no form choices are
                        // offered.
                        Assert.Empty(bas.GetFormSelectionChoices(options));
                        // ProcessBASLink with choice 0 must throw. The file is read straight
                        // afterward, so it must already have been written by then.
                        Assert.Throws<VALNEVIK.Huxley.API.HuxleyApplicationException>(() => bas.ProcessBASLink(options, 0));
                        var lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(folder, "BASLink", "BASLink.txt"));
                        Assert.Equal(13, lines.Length);
                        // Sale 100 plus 10 tax gives 110.00 and 10.00. The bill of 50 plus 5 tax
                        // gives 55.00 and 5.00.
                        Assert.Equal(start.AddMonths(1).ToString("yyyy-MM") + ",110.00,10.00,55.00,5.00", lines[2]);
                        // The first month of the year has no transactions, so every amount in it
                        // is zero.
                        Assert.Equal(start.ToString("yyyy-MM") + ",0.00,0.00,0.00,0.00", lines[1]);

                        options.GSTOption = BASGSTOption.InstalmentBasePaymentOption2;
                        // Switching to instalment option 2 must offer choices 1 and 2.
                        Assert.Equal(new[] { 1, 2 }, bas.GetFormSelectionChoices(options));
                        ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().PurgeDate = start.AddDays(1);
                        // The purge date, one day after the year starts, was set on the active
                        // database without Save. The service created here must still see it and
                        // refuse choice 1 with exactly one validation result carrying the
                        // pre-conversion purge code.
                        var refused = Assert.Throws<VALNEVIK.Huxley.API.HuxleyValidationException>(() =>
                            file.Context().CreateService<VALNEVIK.Huxley.ApplicationServices.BASLink.IBASLinkService>().CreateBASLinkFile(options, 1, null, new System.IO.MemoryStream(), null));
                        Assert.Equal(VALNEVIK.Huxley.API.Core.Validation.ValidationCode.BASLinkPreConversionPurgeOfFinancial, refused.ValidationResults.Single().Code);
                    }
                }
                finally
                {
                    // Only a folder this test created is removed, so a folder that existed before
                    // survives.
                    if (made)
                    {
                        System.IO.Directory.Delete(folder, true);
                    }
                }
            }
        }

        [Fact]
        public void Credit_terms_entered_on_an_invoice_are_kept_and_give_its_due_and_discount_dates_and_undo_goes_back()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Bank });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                var session = file.Context();
                var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
                sale.CardId = 1;
                sale.DateOccurred = new DateTime(2026, 1, 20);
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 200m, AccountId = Sales });
                // The terms screen is opened on a payment wrapper around the unsaved sale. The
                // terms entered here must reach the sale, because they are checked only after
                // InsertItem and a reopen.
                using (var terms = OpenScreen<CreditTermsController>(file, new EntityInfo(null, null, EditMode.New, new UISaleEventPayment(sale))))
                {
                    terms.CreditTerms.CreditTerms.PaymentType = PaymentTermsType.InAGivenNumberOfDays;
                    terms.CreditTerms.CreditTerms.NumberOfDaysForBalanceDue = 30;
                    terms.CreditTerms.CreditTerms.NumberOfDaysForDiscount = 7;
                    terms.CreditTerms.CreditTerms.DiscountForEarlyPayment = 5m;
                    terms.CreditTerms.CreditTerms.ChargeForLatePayment = 1.5m;
                }
                session.CreateService<ISaleEventService>().InsertItem(sale, out _);
                file.Reopen();

                var stored = (SaleEvent)file.Context().CreateService<ISaleEventService>().GetAllItems().Single();
                using (var terms = OpenScreen<CreditTermsController>(file, new EntityInfo(null, null, EditMode.Edit, new UISaleEventPayment(stored))))
                {
                    // The invoice date plus 30 days gives the late due date, and plus 7 days gives
                    // the early date. A 5% discount on 200 gives 10, and the 1.5 charge is kept as
                    // entered.
                    Assert.Equal(new DateTime(2026, 2, 19), terms.LateDueDate);
                    Assert.Equal(new DateTime(2026, 1, 27), terms.EarlyDueDate);
                    Assert.Equal(10m, terms.Discount);
                    Assert.Equal(1.5m, terms.MonthlyCharge);
                    // The screen was opened on an invoice's payment, so it must not be in
                    // template-editing mode.
                    Assert.False(terms.IsInEditTemplateMode);

                    terms.CreditTerms.CreditTerms.PaymentType = PaymentTermsType.OnADayOfTheMonth;
                    terms.CreditTerms.CreditTerms.NumberOfDaysForBalanceDue = 31;
                    terms.CreditTerms.CreditTerms.NumberOfDaysForDiscount = 15;
                    // With a day of the month, the late date lands on day 31 of the invoice's own
                    // month. The early date lands on day 15 of the following month, since the
                    // invoice falls on the 20th, after day 15.
                    Assert.Equal(new DateTime(2026, 1, 31), terms.LateDueDate);
                    Assert.Equal(new DateTime(2026, 2, 15), terms.EarlyDueDate);
                    terms.CreditTerms.CreditTerms.PaymentType = PaymentTermsType.NumberOfDaysAfterEndOfMonth;
                    // Counting 31 days from the invoice month's last day gives the 3rd of the
                    // month after next, because the February in between has 28 days.
                    Assert.Equal(new DateTime(2026, 3, 3), terms.LateDueDate);
                    terms.CreditTerms.CreditTerms.PaymentType = PaymentTermsType.DayOfMonthAfterEndOfMonth;
                    // Day 31 of the month after the invoice month must give February's last day,
                    // the 28th, since that month has no day 31.
                    Assert.Equal(new DateTime(2026, 2, 28), terms.LateDueDate);

                    // UndoChanges must restore the stored terms, bringing the late date back to 30
                    // days after the invoice date.
                    terms.UndoChanges();
                    Assert.Equal(new DateTime(2026, 2, 19), terms.LateDueDate);
                }
            }
        }
    }
}
