/*
 * Tests the easy-setup assistant pages for purchases, sales, accounts and payroll, and the state
 * payroll tax screen, by driving their controllers directly instead of clicking through forms.
 * Each test seeds accounts, cards or events through the services, opens a controller with
 * file.Open, edits its records and calls SaveChanges. It then reopens the company file and reads
 * the values back through a new controller or a service, so only what was stored survives. Account
 * creates ledger accounts for the default links, and WaitFor gives controllers that fill their
 * lists late time to catch up before the assertions.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// The tests share no fields; every record they check is created inside the test's own using
    /// block.
    /// </summary>
    public class SetupAssistantsAndPaymentsTests
    {
        /// <summary>
        /// Returns the new account's Id, which the tests assign to default account links and
        /// compare after reopening.
        /// </summary>
        private static int Account(IUIContext session, AccountType type, SubAccountType subType, string number, string name)
        {
            return session.CreateService<IAccountService>().InsertItem(new Account { AccountType = type, AccountNumber = number, Name = name, SubType = subType }).Id;
        }

        /// <summary>
        /// Each try pumps the Windows message queue and sleeps 10 ms, giving up after 500 tries,
        /// about five seconds. It never throws, so a timeout shows up as the next assertion
        /// failing.
        /// </summary>
        private static void WaitFor(System.Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void The_purchases_page_lists_suppliers_and_historical_bills_and_keeps_its_defaults()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var payables = Account(session, AccountType.Liability, SubAccountType.AccountsPayable, "2200", "Trade Creditors");
                var supplier = session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Supplier, Name = "Dockside Leasing" });
                // A customer card is added so the test can show that the supplier list leaves it
                // out.
                session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Customer, Name = "Harbour Cafe" });
                var purchases = session.CreateService<IIntPurchaseEventService>();
                var bill = (PurchaseEvent)purchases.GetNewItem();
                bill.CardId = supplier.Id;
                bill.IsHistorical = true;
                // Dated a month before the settings' ConvertDate and flagged IsHistorical, so the
                // bill is expected among the supplier's historical purchases and in the 240 total.
                bill.DateOccurred = ((UIContext)session).Settings.ConvertDate.AddMonths(-1);
                bill.TotalAmount = 240m;
                purchases.InsertItem(bill);

                var page = file.Open<ESAPurchaseController>(UIViewType.ESAPurchase, new EntityInfo(null, null, EditMode.View));
                Assert.Equal(new[] { "Dockside Leasing" }, page.SupplierModelList.Select(s => s.CardName));
                Assert.Equal(240m, page.TotalPurchasesBalance);
                ((UICompanyPreferences)page.DataRecord.CompanyPreferences).DefaultCreditLimitSupplier = 5000m;
                // Set to 0 here and expected back as null after reopening, so a zero method id is
                // kept as no default method.
                page.CompanySettings.BusinessObject.DefaultSupplierPaymentMethodRecordId = 0;
                // Reuses the page's Accounts Payable link if it has one, otherwise builds a new
                // one. Dirty is set and the link is the only item in LinkAccountList when
                // SaveChanges runs, and the stored link is checked through the service after
                // reopening.
                var link = page.PurchaseLinkedAccountModelList.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.AccountsPayable)
                    ?? new UIDefaultAccount(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable });
                link.BusinessObject.AccountId = payables;
                link.Dirty = true;
                page.LinkAccountList = new List<IUIObject> { link };
                page.SaveChanges(new[] { page.DataRecord });

                // Reopening drops the controller's in-memory state, so the assertions below read
                // only what SaveChanges stored.
                file.Reopen();

                var reopened = file.Open<ESAPurchaseController>(UIViewType.ESAPurchase, new EntityInfo(null, null, EditMode.View));
                Assert.Equal(5000m, reopened.DefaultCreditLimitSupplier);
                Assert.Null(reopened.DefaultSupplierPaymentMethodRecordId);
                Assert.Equal(payables, file.Context().CreateService<IDefaultAccountSettingsService>().GetDefaultAccount(DefaultAccountSettingType.AccountsPayable).AccountId);
                // The delete goes through the reopened page, and the file is reopened again so the
                // empty list shows the delete was stored.
                reopened.DeleteSelectedPurchase(reopened.SupplierHistoricalPurchases.Single());

                file.Reopen();

                Assert.Empty(file.Open<ESAPurchaseController>(UIViewType.ESAPurchase, new EntityInfo(null, null, EditMode.View)).SupplierHistoricalPurchases);
            }
        }
        [Fact]
        public void The_sales_page_lists_customers_and_historical_sales_and_keeps_its_defaults()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var customer = session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Customer, Name = "Harbour Cafe" });
                var sales = session.CreateService<IIntSaleEventService>();
                var invoice = (SaleEvent)sales.GetNewItem();
                invoice.CardId = customer.Id;
                invoice.IsHistorical = true;
                invoice.DateOccurred = ((UIContext)session).Settings.ConvertDate.AddMonths(-1);
                invoice.TotalAmount = 120m;
                sales.InsertItem(invoice);

                var page = file.Open<ESAPreferencesController>(UIViewType.ESAPreferences, new EntityInfo(null, null, EditMode.View));
                // Only one customer card exists, so the list holds exactly that card, and the
                // total is the one historical invoice's 120.
                Assert.Equal(new[] { "Harbour Cafe" }, page.CustomerModelList.Select(c => c.CardName));
                Assert.Equal(120m, page.TotalSalesBalance);
                ((UICompanyPreferences)page.DataRecord.CompanyPreferences).DefaultCreditLimitCustomer = 750m;
                page.SaveChanges(new[] { page.DataRecord });

                file.Reopen();

                var reopened = file.Open<ESAPreferencesController>(UIViewType.ESAPreferences, new EntityInfo(null, null, EditMode.View));
                Assert.Equal(750m, reopened.DefaultCreditLimitCustomer);
                // Unlike the purchases test, this checks the delete in the same session:
                // RefreshContainer is called before the empty check instead of reopening the file.
                reopened.DeleteSelectedSales(reopened.CustomerHistoricalSales.Single());
                reopened.RefreshContainer();
                Assert.Empty(reopened.CustomerHistoricalSales);
            }
        }
        [Fact]
        public void Each_states_payroll_tax_is_kept_with_its_taxable_categories_and_a_rate_over_100_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                // The payroll categories go straight into the tables with fixed Ids, because the
                // test later picks category 2 by its id.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Salary" });
                database.Table<SuperannuationExpensePayrollCategory>().Add(new SuperannuationExpensePayrollCategory { Id = 2, Name = "Superannuation Guarantee" });
                database.Save();

                var screen = file.Open<StatePayrollTaxController>(UIViewType.StatePayrollTax);
                // The screen edits one state at a time; SetPayrollState chooses the record that
                // DataRecord then returns.
                screen.SetPayrollState(StateAndTerritory.Victoria);
                var victoria = (UIStatePayrollTax)screen.DataRecord;
                victoria.RegistrationNumber = "VIC-1234";
                // 104.85 is over 100 percent, so SaveChanges must throw a validation exception;
                // 4.85 is then accepted.
                victoria.PayrollTaxRatePercentage = 104.85m;
                Assert.Throws<HuxleyUIValidationException>(() => screen.SaveChanges(new[] { screen.DataRecord }));
                victoria.PayrollTaxRatePercentage = 4.85m;
                screen.SaveChanges(new[] { screen.DataRecord });

                file.Reopen();

                screen = file.Open<StatePayrollTaxController>(UIViewType.StatePayrollTax);
                // The active state comes back as Victoria, the last state saved.
                Assert.Equal(StateAndTerritory.Victoria, screen.ActivePayrollState);
                screen.SetPayrollState(StateAndTerritory.Victoria);
                victoria = (UIStatePayrollTax)screen.DataRecord;
                Assert.Equal(4.85m, victoria.PayrollTaxRatePercentage);
                // Both seeded categories are offered, the wages one and the superannuation one
                // alike.
                Assert.Equal(new[] { "Base Salary", "Superannuation Guarantee" }, victoria.TaxablePayrollCategories.Select(c => c.Name));
                // Category 2 is ticked on Victoria before the switch, and the switch to Queensland
                // carries the registration number over. The single SaveChanges afterwards is
                // expected to store both states with category 2.
                victoria.TaxablePayrollCategories.Single(c => c.PayrollCategoryId == 2).Selected = true;
                screen.SetPayrollState(StateAndTerritory.Queensland);
                Assert.Equal("VIC-1234", ((UIStatePayrollTax)screen.DataRecord).RegistrationNumber);
                screen.SaveChanges(new[] { screen.DataRecord });

                file.Reopen();

                // NationalEmployee is left out of the check, and ordering by the enum is expected
                // to put Victoria before Queensland, as the array below lists them.
                var stored = file.Context().CreateService<VALNEVIK.Huxley.API.Services.PayrollAU.IIntStatePayrollTaxService>().GetAllItems()
                    .Where(t => t.State != StateAndTerritory.NationalEmployee).OrderBy(t => t.State).ToList();
                Assert.Equal(new[] { StateAndTerritory.Victoria, StateAndTerritory.Queensland }, stored.Select(t => t.State).ToArray());
                Assert.All(stored, t => Assert.Equal(new[] { 2 }, t.TaxablePayrollCategoryIds));
            }
        }
        [Fact]
        public void The_accounts_page_keeps_opening_balances_and_shows_what_is_out_of_balance()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var bank = Account(session, AccountType.Asset, SubAccountType.Bank, "1110", "Cheque Account");
                var payables = Account(session, AccountType.Liability, SubAccountType.AccountsPayable, "2200", "Trade Creditors");
                var capital = Account(session, AccountType.Equity, SubAccountType.Equity, "3100", "Owner's Capital");
                var historical = Account(session, AccountType.Equity, SubAccountType.Equity, "3900", "Historical Balancing");
                // Payables and historical balancing are linked as defaults here, and the opening
                // list is then expected to leave both accounts out.
                session.CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(new List<IDefaultAccountSetting>
                {
                    new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = payables },
                    new DefaultAccount { SettingType = DefaultAccountSettingType.HistoricalAccount, AccountId = historical }
                });

                var page = file.Open<ESAAccountsController>(UIViewType.ESAAccounts);
                // Polled because DataList is filled after the controller opens.
                WaitFor(() => page.DataList.Any());
                Assert.DoesNotContain(page.OpeningList, a => a.Id == payables || a.Id == historical);
                page.OpeningList.Single(a => a.Id == bank).CurrentYearOpeningBalance = 1500m;
                page.OpeningList.Single(a => a.Id == capital).CurrentYearOpeningBalance = 1000m;
                // With bank at 1500 and capital at 1000, the difference is 1500 - 1000 = 500.
                Assert.Equal(500m, page.OpeningBalanceDiff);
                page.SaveChanges(page.DataList.Cast<IUIObject>());

                file.Reopen();

                // The saved opening balance is read back from the service as the bank account's
                // current balance.
                Assert.Equal(1500m, file.Context().CreateService<IAccountService>().GetItemById(bank).CurrentBalance);
                page = file.Open<ESAAccountsController>(UIViewType.ESAAccounts);
                WaitFor(() => page.DataList.Any());
                page.OpeningList.Single(a => a.Id == capital).CurrentYearOpeningBalance = 1500m;
                // Capital raised to 1500 gives 1500 - 1500 = 0, so the page shows nothing out of
                // balance.
                Assert.Equal(0m, page.OpeningBalanceDiff);
            }
        }
        [Fact]
        public void The_payroll_page_sets_up_payroll_keeps_its_linked_accounts_and_deletes_an_unused_employee()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                var wages = Account(session, AccountType.Expense, SubAccountType.Expense, "6100", "Wages");
                var salaries = Account(session, AccountType.Expense, SubAccountType.Expense, "6200", "Salaries");
                // Wages is the starting WagesExpense link; the page changes it to salaries, and
                // the reopened page must report salaries.
                session.CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(new List<IDefaultAccountSetting> { new DefaultAccount { SettingType = DefaultAccountSettingType.WagesExpense, AccountId = wages } });
                var employee = session.CreateService<ICardService>().InsertItem(new Card { Type = CardType.Employee, Name = "Ada Clerk" });

                var page = file.Open<ESAPayrollsController>(UIViewType.ESAPayrolls, new EntityInfo(null, null, EditMode.View));
                WaitFor(() => page.DataRecord != null);
                // A fresh file has no payroll setting yet; after the page saves and the file is
                // reopened, HasPayrollSetting must report one.
                Assert.False(page.HasPayrollSetting());
                Assert.True(page.CanDisplayConfirmationMessage(false));
                Assert.Equal(new[] { "Ada Clerk" }, page.AllEmployees.Select(e => e.Name));
                page.DefaultAccountsList.Single(a => a.SettingType == DefaultAccountSettingType.WagesExpense).BusinessObject.AccountId = salaries;
                page.SaveChanges(new[] { page.DataRecord });

                file.Reopen();

                page = file.Open<ESAPayrollsController>(UIViewType.ESAPayrolls, new EntityInfo(null, null, EditMode.View));
                WaitFor(() => page.DataRecord != null);
                Assert.True(page.HasPayrollSetting());
                // A payroll year other than 0 is taken as a sign that saving set payroll up.
                Assert.NotEqual(0, page.GetCurrentPayrollYear());
                Assert.Equal(salaries, page.DefaultAccounts.WagesExpenseAccount.Id);
                // Nothing in this test records a pay for the employee, so the delete is expected
                // to succeed and the employee list to empty.
                Assert.True(page.DeleteEmployeeCard(employee.Id));
                Assert.Empty(page.AllEmployees);
            }
        }
    }
}
