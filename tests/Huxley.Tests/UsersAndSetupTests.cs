/*
 * Each test drives the program's screen controllers against a company file opened for the test by
 * OpenCompanyFile, which the using block disposes at the end. The tests follow one pattern. Data
 * is made through services or a controller and saved, then the file is reopened with Reopen and
 * read back through a new controller, so only values that reached the file can pass. Session state
 * such as the signed-in user lives on the context that file.Context() returns and is shared by
 * every screen opened on it. Pump is needed only where a screen fills its list in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Core.Security;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Controllers.Category;
using VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Controllers.Users;
using VALNEVIK.Huxley.UI.Controllers.Users.UAC;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using Xunit;

namespace Huxley.Tests
{
    public class UsersAndSetupTests
    {
        /// <summary>Lets the screens' background work report back on this thread until it is done.</summary>
        private static void Pump(Func<bool> done)
        {
            // done is checked before each pass, so an already finished screen returns at once.
            // Otherwise it polls at most 1000 times with a 10 ms sleep, about ten seconds in all,
            // then gives up without throwing. The caller's assertions then report the unfinished
            // list.
            for (var waited = 0; !done() && waited < 1000; waited++)
            {
                // DoEvents runs the messages queued for this thread, so results a screen hands
                // back to the UI thread are applied. Without it the test thread would sleep while
                // the list stayed empty.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void A_user_signs_in_with_their_own_password_and_every_screen_then_has_them_with_their_role()
        {
            using (var file = new OpenCompanyFile())
            {
                // The role grants only AllCardMaintenance, so the checks below expect Yes for that
                // entitlement and No for SeeHistoryRecords.
                var role = file.Context().CreateService<IRoleService>().CreateRole("Card clerk", new List<Entitlement> { new Entitlement { SystemEntitlement = SystemEntitlementId.AllCardMaintenance } });
                // The new user is given the password "secret" and joined to the role by its Id.
                file.Context().CreateService<IUserService>().CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int> { role.Id });
                // Reopening makes the login read the new user and role from the file, and it
                // starts the session with nobody signed in.
                file.Reopen();

                var login = file.Open<UserLoginController>(UIViewType.Login, new EntityInfo(null, null, EditMode.None, file.Path, "Company"));
                // A wrong password and an unknown user name give the same result, so the screen
                // does not say which part was wrong.
                Assert.Equal(LoginResult.UserOrPasswordIncorrect, login.Login("Clerk", "wrong", null));
                Assert.Equal(LoginResult.UserOrPasswordIncorrect, login.Login("Nobody", "secret", null));
                // Neither failed attempt sets a current user on the shared context.
                Assert.Null(file.Context().CurrentUser);
                Assert.Equal(LoginResult.LoginSuccessful, login.Login("Clerk", "secret", null));

                // The signed-in user is read through a different screen's context, which shows
                // that a successful login sets the user on the session and not only on the login
                // controller.
                var user = file.Open<CategoryListController>(UIViewType.CategoryList).Context.CurrentUser;
                Assert.Equal("Clerk", user.UserName);
                Assert.Equal(HasEntitlement.Yes, user.HasEntitlement(SystemEntitlementId.AllCardMaintenance));
                Assert.Equal(HasEntitlement.No, user.HasEntitlement(SystemEntitlementId.SeeHistoryRecords));

                // Reopening the file clears the signed-in user, so a login lasts only for one
                // opening.
                file.Reopen();
                Assert.Null(file.Context().CurrentUser);
            }
        }

        [Fact]
        public void Company_and_user_preferences_are_saved_together_and_shown_when_reopened()
        {
            using (var file = new OpenCompanyFile())
            {
                // The casts reach the UI preference types whose properties are set here. Both the
                // company part and the user part belong to the one DataRecord.
                var preferences = file.Open<PreferencesController>(UIViewType.Preferences, new EntityInfo(null, null, EditMode.View, UIViewType.CommandCentre));
                ((UICompanyPreferences)preferences.DataRecord.CompanyPreferences).DaysInFirstAgePeriod = 14;
                ((UIUserPreferences)preferences.DataRecord.UserPreferences).SearchAccountsByName = true;
                // A single SaveChanges stores the company and user preferences together.
                preferences.SaveChanges(new[] { preferences.DataRecord });

                file.Reopen();

                // The record is opened under the GeneralPreferences view type this time, and it
                // still shows both saved values.
                var reopened = file.Open<PreferencesController>(UIViewType.GeneralPreferences, new EntityInfo(null, null, EditMode.View));
                Assert.Equal(14, reopened.DataRecord.CompanyPreferences.DaysInFirstAgePeriod);
                Assert.True(((UIUserPreferences)reopened.DataRecord.UserPreferences).SearchAccountsByName);
                // The context's own CompanyPreferences also carries 14 after the reopen, so the
                // value is loaded from the file for the whole session.
                Assert.Equal(14, file.Context().CompanyPreferences.DaysInFirstAgePeriod);
            }
        }

        [Fact]
        public void Company_information_and_serial_number_are_saved_and_a_company_without_a_name_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                // The company's Id comes from the service and opens its info screen in Edit mode.
                var id = file.Context().CreateService<ICompanyService>().GetCompany().Id;
                var company = file.Open<CompanyInfoController>(UIViewType.CompanyInfo, new EntityInfo(null, id, EditMode.Edit));
                company.DataRecord.CompanyName = string.Empty;
                // An empty company name makes SaveChanges throw a validation exception. The same
                // record is then corrected and saved on the same controller.
                Assert.Throws<HuxleyUIValidationException>(() => company.SaveChanges(new[] { company.DataRecord }));
                company.DataRecord.CompanyName = "Harbour Traders";
                company.DataRecord.ABN = "53 004 085 616";
                company.DataRecord.SerialNumber = "6123-4567-8901";
                company.SaveChanges(new[] { company.DataRecord });

                file.Reopen();

                var reopened = file.Open<CompanyInfoController>(UIViewType.CompanyInfo, new EntityInfo(null, id, EditMode.Edit));
                Assert.Equal("Harbour Traders", reopened.DataRecord.CompanyName);
                Assert.Equal("53 004 085 616", reopened.DataRecord.ABN);
                // The serial number is stored with its dashes removed: "6123-4567-8901" is read
                // back as "612345678901", while the ABN keeps the spaces it was entered with.
                Assert.Equal("612345678901", reopened.DataRecord.SerialNumber);
            }
        }

        [Fact]
        public void The_user_access_screen_lists_the_users_and_deletes_one_but_not_the_administrator()
        {
            using (var file = new OpenCompanyFile())
            {
                // This overload creates the user from a name and a password only.
                file.Context().CreateService<IUserService>().CreateNewUser("Clerk", "secret");
                var access = file.Open<UACUserSelectionController>(UIViewType.UserAccess, new EntityInfo(null, null, EditMode.Edit, string.Empty, Guid.Empty, false));
                // A new company file already holds an Administrator user. Names are sorted so that
                // the comparison does not depend on list order.
                Assert.Equal(new[] { "Administrator", "Clerk" }, access.UserList.Select(u => u.UserName).OrderBy(n => n));
                access.SelectedUser = access.UserList.Single(u => u.UserName == "Administrator");
                // Deleting the Administrator is refused with HuxleyValidationException, the non-UI
                // validation exception, and the user stays in the list.
                Assert.Throws<HuxleyValidationException>(() => access.DeleteExistingUser());
                access.SelectedUser = access.UserList.Single(u => u.UserName == "Clerk");
                access.DeleteExistingUser();

                file.Reopen();

                var reopened = file.Open<UACUserSelectionController>(UIViewType.UserAccess, new EntityInfo(null, null, EditMode.Edit, string.Empty, Guid.Empty, false));
                // After the reopen only the Administrator remains, so the Clerk's deletion was
                // saved and the refused deletion removed nothing.
                Assert.Equal("Administrator", reopened.UserList.Single().UserName);
            }
        }

        [Fact]
        public void Separate_sales_numbers_are_kept_and_a_next_number_not_ending_in_a_digit_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var numbering = file.Open<SalesNumberingController>(UIViewType.SalesNumbering, new EntityInfo(EditMode.Edit));
                numbering.DataRecord.UseSeparateNumbering = true;
                // Each event type has one sequence, and Single throws if the invoice sequence is
                // missing or appears twice.
                var invoice = numbering.DataRecord.Sequences.Single(s => s.Type == IdentifierSequenceEventType.SalesInvoice);
                invoice.DisplayID = "IV-A";
                // "IV-A" ends in a letter, so the save is refused. "IV000100" below ends in a
                // digit and is accepted.
                Assert.Throws<HuxleyUIValidationException>(() => numbering.SaveChanges(new[] { numbering.DataRecord }));
                invoice.DisplayID = "IV000100";
                numbering.SaveChanges(new[] { numbering.DataRecord });

                file.Reopen();

                var reopened = file.Open<SalesNumberingController>(UIViewType.SalesNumbering, new EntityInfo(EditMode.Edit));
                // Both the separate-numbering switch and the invoice's next number are kept in the
                // file.
                Assert.True(reopened.DataRecord.UseSeparateNumbering);
                Assert.Equal("IV000100", reopened.DataRecord.Sequences.Single(s => s.Type == IdentifierSequenceEventType.SalesInvoice).DisplayID);
            }
        }

        [Fact]
        public void A_new_invoice_takes_the_next_number_set_on_the_numbering_screen_and_the_next_one_follows()
        {
            using (var file = new OpenCompanyFile())
            {
                var numbering = file.Open<SalesNumberingController>(UIViewType.SalesNumbering, new EntityInfo(EditMode.Edit));
                numbering.DataRecord.UseSeparateNumbering = true;
                // The next invoice number is set to IV000199 before any invoice exists.
                numbering.DataRecord.Sequences.Single(s => s.Type == IdentifierSequenceEventType.SalesInvoice).DisplayID = "IV000199";
                numbering.SaveChanges(new[] { numbering.DataRecord });

                var session = file.Context();
                var income = session.CreateService<IAccountService>().InsertItem(new Account { AccountType = AccountType.Revenue, AccountNumber = "1000", Name = "Sales", SubType = SubAccountType.Income });
                var receivables = session.CreateService<IAccountService>().InsertItem(new Account { AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors", SubType = SubAccountType.AccountsReceivable });
                // The receivables default account is set before any sale is inserted, as in the
                // customer balances test.
                session.CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(new List<IDefaultAccountSetting> { new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = receivables.Id } });
                var customer = session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Customer, Name = "Harbour Cafe" });
                var sales = session.CreateService<IIntSaleEventService>();
                // Each call starts from GetNewItem and inserts an 80 invoice line to the income
                // account for the same customer, so every call takes the next number in the
                // sequence.
                Func<ISaleEvent> invoice = () =>
                {
                    var sale = (SaleEvent)sales.GetNewItem();
                    sale.CardId = customer.Id;
                    sale.Lines.Add(new SaleLine { AccountId = income.Id, Amount = 80m });
                    return sales.InsertItem(sale);
                };

                // The first invoice takes the number typed on the screen. The second adds one to
                // the numeric tail and keeps the prefix and width: IV000199, then IV000200.
                Assert.Equal("IV000199", invoice().EventId);
                Assert.Equal("IV000200", invoice().EventId);

                file.Reopen();

                var reopened = file.Open<SalesNumberingController>(UIViewType.SalesNumbering, new EntityInfo(EditMode.Edit));
                // After two invoices the screen offers IV000201. The quote sequence still shows
                // "00000001", so issuing invoices did not move the other types' counters.
                Assert.Equal("IV000201", reopened.DataRecord.Sequences.Single(s => s.Type == IdentifierSequenceEventType.SalesInvoice).DisplayID);
                Assert.Equal("00000001", reopened.DataRecord.Sequences.Single(s => s.Type == IdentifierSequenceEventType.SalesQuote).DisplayID);
            }
        }

        [Fact]
        public void A_change_of_serial_number_is_refused_by_the_licence_server()
        {
            using (var file = new OpenCompanyFile())
            {
                var change = file.Open<ChangeSerialNumberController>(UIViewType.ChangeSerialNumber, new EntityInfo(EditMode.Edit));
                change.DataRecord.SerialNumber = "612345678901";
                // The serial change throws HuxleyActivationException with code
                // LicenceActivationRefused. The controller turns that exception into a message
                // that is not empty.
                var refusal = Assert.Throws<HuxleyActivationException>(() => change.ChangeSerialNumber());
                Assert.Equal(ExceptionCodes.LicenceActivationRefused, refusal.ExceptionCode);
                Assert.False(string.IsNullOrEmpty(change.GetErrorMessageInfo(refusal).ErrorMessage));
                // The company's serial number is still null after the refusal, so nothing is
                // stored when activation fails.
                Assert.Null(file.Context().CreateService<ICompanyService>().GetCompany().SerialNumber);
            }
        }

        [Fact]
        public void Opening_balances_are_kept_for_the_accounts_the_conversion_month_calls_for_and_shown_in_the_accounts_list()
        {
            using (var file = new OpenCompanyFile())
            {
                // The cast to UIContext reaches Settings and Database. A last fiscal month of 6
                // with a conversion date of 1 July places the conversion in the first month of a
                // fiscal year.
                var session = (UIContext)file.Context();
                session.Settings.LastFiscalMonth = 6;
                session.Settings.ConvertDate = new DateTime(2026, 7, 1);
                // The settings are written before the services and screens below read them.
                session.Database.Save();
                var accounts = session.CreateService<IAccountService>();
                var bank = accounts.InsertItem(new Account { AccountType = AccountType.Asset, AccountNumber = "1110", Name = "Cheque Account", SubType = SubAccountType.Bank });
                accounts.InsertItem(new Account { AccountType = AccountType.Revenue, AccountNumber = "1000", Name = "Sales", SubType = SubAccountType.Income });

                var balances = file.Open<BalancesAccountController>(UIViewType.AccountOpeningBalances);
                // With this conversion month only the bank account is offered and the Sales
                // account is left out, so Single holds.
                var cheque = balances.DataList.Single();
                Assert.Equal("Cheque Account", cheque.AccountName);
                cheque.OpeningBalance = 2500m;
                // Only the changed row is passed to SaveChanges.
                balances.SaveChanges(new[] { cheque });

                file.Reopen();

                var list = file.Open<AccountListController>(UIViewType.AccountList);
                // The account list loads in the background and starts empty, so the test waits for
                // rows before reading the balance.
                Pump(() => list.DataList.Count > 0);
                // The opening balance of 2500 is the bank account's balance in the accounts list.
                Assert.Equal(2500m, list.DataList.Single(a => a.Id == bank.Id).Balance);
                session = (UIContext)file.Context();
                // The conversion date moves to September and is not saved. The opening balances
                // screen opened next must therefore use the setting on the context, and it now
                // lists Sales as well.
                session.Settings.ConvertDate = new DateTime(2026, 9, 1);
                Assert.Equal(new[] { "Cheque Account", "Sales" }, file.Open<BalancesAccountController>(UIViewType.AccountOpeningBalances).DataList.Select(a => a.AccountName).OrderBy(n => n));
            }
        }

        [Fact]
        public void Customer_balances_show_what_customers_owe_and_the_setup_assistant_lists_and_deletes_historical_sales()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var accounts = session.CreateService<IAccountService>();
                var receivables = accounts.InsertItem(new Account { AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors", SubType = SubAccountType.AccountsReceivable });
                var income = accounts.InsertItem(new Account { AccountType = AccountType.Revenue, AccountNumber = "1000", Name = "Sales", SubType = SubAccountType.Income });
                session.CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(new List<IDefaultAccountSetting> { new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = receivables.Id } });
                var customer = session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Customer, Name = "Harbour Cafe" });
                var sales = session.CreateService<IIntSaleEventService>();
                // A historical sale has no lines. It carries only TotalAmount, dated one month
                // before the conversion date. A regular sale has one income line for the amount
                // instead.
                Func<decimal, bool, ISaleEvent> sale = (amount, historical) =>
                {
                    var invoice = (SaleEvent)sales.GetNewItem();
                    invoice.CardId = customer.Id;
                    invoice.IsHistorical = historical;
                    if (historical)
                    {
                        invoice.DateOccurred = ((UIContext)session).Settings.ConvertDate.AddMonths(-1);
                        invoice.TotalAmount = amount;
                    }
                    else
                    {
                        invoice.Lines.Add(new SaleLine { AccountId = income.Id, Amount = amount });
                    }
                    return sales.InsertItem(invoice);
                };
                // The regular sale of 300 plus the historical sales of 120 and 50 make the 470
                // that customer balances expect, and the two historical sales make the 170 that
                // the assistant expects.
                sale(300m, false);
                var historicalSale = sale(120m, true);
                sale(50m, true);

                file.Reopen();

                var balances = file.Open<CustomerBalancesController>(UIViewType.CustomerBalances);
                // The sales total is read before any card is chosen. Setting CardId then gives the
                // same 470 for the customer's detail.
                Assert.Equal(470m, balances.TotalSalesBalance);
                balances.CardId = customer.Id;
                Assert.Equal(470m, balances.TotalDetailBalance);
                // The linked receivables account shows only the 300, because the historical sales
                // post no lines.
                Assert.Equal(300m, balances.LinkedAccountBalance);

                var historical = file.Open<ESASalesHistoricalSalesController>(UIViewType.ESASalesHistoricalSales);
                Assert.Equal(170m, historical.TotalAmount);
                // Only the 120 historical sale is deleted, using the Id that its insert returned.
                historical.DeleteItem(historical.DataList.Single(s => s.Id == historicalSale.Id));

                file.Reopen();

                // The 50 sale is the only one left, and its balance due is its full amount.
                Assert.Equal(50m, file.Open<ESASalesHistoricalSalesController>(UIViewType.ESASalesHistoricalSales).DataList.Single().BalanceDue);
            }
        }

        [Fact]
        public void Supplier_balances_show_the_open_bills_and_the_payables_account()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var accounts = session.CreateService<IAccountService>();
                var payables = accounts.InsertItem(new Account { AccountType = AccountType.Liability, AccountNumber = "1200", Name = "Trade Creditors", SubType = SubAccountType.AccountsPayable });
                var expense = accounts.InsertItem(new Account { AccountType = AccountType.Expense, AccountNumber = "1700", Name = "Rent", SubType = SubAccountType.Expense });
                session.CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(new List<IDefaultAccountSetting> { new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = payables.Id } });
                var supplier = session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Supplier, Name = "Dockside Leasing" });
                var purchases = session.CreateService<IIntPurchaseEventService>();
                // The single 800 bill sets all three figures at once: the supplier's detail, the
                // purchases total and the payables account linked as the default.
                var bill = (PurchaseEvent)purchases.GetNewItem();
                bill.CardId = supplier.Id;
                bill.Lines.Add(new PurchaseLine { AccountId = expense.Id, Amount = 800m });
                purchases.InsertItem(bill);

                file.Reopen();

                var balances = file.Open<SupplierBalancesController>(UIViewType.SupplierBalances);
                balances.CardId = supplier.Id;
                Assert.Equal(800m, balances.TotalDetailBalance);
                Assert.Equal(800m, balances.TotalPurchasesBalance);
                Assert.Equal(800m, balances.LinkedAccountBalance);
                // GetSummary's result is cast to reach the rows. The supplier's row is found
                // through the CustomerName property.
                var summary = (IEnumerable<UICardBalance>)balances.GetSummary();
                Assert.Equal(800m, summary.Single(s => s.CustomerName == "Dockside Leasing").BalanceDue);
            }
        }

        [Fact]
        public void A_jobs_opening_balances_are_kept_for_its_income_and_expense_accounts()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var accounts = session.CreateService<IAccountService>();
                accounts.InsertItem(new Account { AccountType = AccountType.Asset, AccountNumber = "1110", Name = "Cheque Account", SubType = SubAccountType.Bank });
                var income = accounts.InsertItem(new Account { AccountType = AccountType.Revenue, AccountNumber = "1000", Name = "Sales", SubType = SubAccountType.Income });
                accounts.InsertItem(new Account { AccountType = AccountType.Expense, AccountNumber = "1700", Name = "Rent", SubType = SubAccountType.Expense });
                var job = session.CreateService<IJobService>().InsertItem(new Job { Identifier = "J100", Name = "Harbour fit-out" });

                // The job's Id is passed in the EntityInfo. CurrentJob is assigned from
                // GetJobParameter before DataList is read, both here and after the reopen.
                var balances = file.Open<JobBalancesController>(UIViewType.JobBalances, new EntityInfo(null, null, EditMode.None, job.Id));
                balances.CurrentJob = balances.GetJobParameter();
                // Only the income and expense accounts are listed for the job, and the bank
                // account is left out.
                Assert.Equal(new[] { "Rent", "Sales" }, balances.DataList.Select(b => b.AccountName).OrderBy(n => n));
                var sales = balances.DataList.Single(b => b.AccountName == "Sales");
                sales.OpeningBalance = 1500m;
                // Only the Sales row is saved, so Rent gets no stored balance.
                balances.SaveChanges(new[] { sales });

                file.Reopen();

                var reopened = file.Open<JobBalancesController>(UIViewType.JobBalances, new EntityInfo(null, null, EditMode.None, job.Id));
                reopened.CurrentJob = reopened.GetJobParameter();
                Assert.Equal(1500m, reopened.DataList.Single(b => b.AccountName == "Sales").OpeningBalance);
                // Exactly one job balance is stored, for the income account, which confirms that
                // unsaved rows are not written.
                Assert.Equal(income.Id, file.Context().CreateService<IIntJobBalanceService>().GetAllItems().Single().AccountId);
            }
        }

        [Fact]
        public void A_jobs_budgets_are_kept_and_a_negative_budget_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                session.CreateService<IAccountService>().InsertItem(new Account { AccountType = AccountType.Expense, AccountNumber = "1700", Name = "Rent", SubType = SubAccountType.Expense });
                var job = session.CreateService<IJobService>().InsertItem(new Job { Identifier = "J100", Name = "Harbour fit-out" });

                var budgets = file.Open<BalancesJobController>(UIViewType.JobBudgets, new EntityInfo(null, null, EditMode.None, job.Id));
                budgets.CurrentJob = budgets.GetJobParameter();
                // Rent is the only account in the file, so the budget list has one row.
                var rent = budgets.DataList.Single();
                rent.Budget = -5m;
                // A budget of -5 is refused. The same row is then set to 2000 and saved.
                Assert.Throws<HuxleyUIValidationException>(() => budgets.SaveChanges(new[] { rent }));
                rent.Budget = 2000m;
                budgets.SaveChanges(new[] { rent });

                file.Reopen();

                var reopened = file.Open<BalancesJobController>(UIViewType.JobBudgets, new EntityInfo(null, null, EditMode.None, job.Id));
                reopened.CurrentJob = reopened.GetJobParameter();
                Assert.Equal(2000m, reopened.DataList.Single().Budget);
            }
        }

        [Fact]
        public void The_setup_assistant_lists_every_payroll_category()
        {
            using (var file = new OpenCompanyFile())
            {
                // A wages category and a deduction category are made through their own services,
                // so the assistant must combine both kinds in one list.
                var wages = file.Context().CreateService<IIntWagesPayrollCategoryService>();
                var salary = wages.GetNewItem();
                salary.Name = "Base Salary";
                wages.InsertItem(salary);
                var deductions = file.Context().CreateService<IIntDeductionPayrollCategoryService>();
                var union = deductions.GetNewItem();
                union.Name = "Union Fees";
                deductions.InsertItem(union);

                var categories = file.Open<ESAPayrollsCategoryListController>(UIViewType.ESAPayrollCategories);
                // The list fills in the background, so the test waits for both rows. Each row's
                // Description shows the category's Name.
                Pump(() => categories.DataList.Count == 2);
                Assert.Equal(new[] { "Base Salary", "Union Fees" }, categories.DataList.Select(c => c.Description).OrderBy(n => n));
            }
        }
    }
}
