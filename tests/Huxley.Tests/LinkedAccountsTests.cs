/*
 * Checks that the linked-account screens write their choices to the company file's default account
 * settings and read them back after the file is reopened. Each test seeds four accounts and a
 * supplier card, then opens a screen controller. It sets account ids on rows of the controller's
 * DataList by setting type and saves. It then reopens the file and checks either the screen or
 * IDefaultAccountSettingsService. The setting types on the screens differ from the stored ones:
 * TradePayable reads back as AccountsPayable and SalesGST as SalesTaxOutputTax.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Shares an xUnit collection with the other company-file tests, so they run one at a time
    /// rather than in parallel.
    /// </summary>
    [Collection("Company file")]
    public class LinkedAccountsTests
    {
        /// <summary>
        /// Record ids for the seeded rows. Supplier is a Card id, so sharing the value 1 with the
        /// Payables account does not clash.
        /// </summary>
        private const int Payables = 1, Expense = 2, Bank = 3, Tax = 4, Supplier = 1;

        /// <summary>
        /// Seeds the chart of accounts and one supplier in the open file and saves them before any
        /// screen opens, so screens opened afterwards see these rows.
        /// </summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Tax, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Save();
            return database;
        }

        /// <summary>
        /// Sets the account on the screen's row for one purpose; passing null unlinks it. First
        /// throws if the screen has no row of that type.
        /// </summary>
        private static void Link(LinkedAccountsController screen, DefaultAccountSettingType type, int? accountId)
        {
            screen.DataList.First(a => a.SettingType == type).AccountId = accountId;
        }

        [Fact]
        public void The_payables_account_linked_on_the_purchases_screen_is_shown_again_and_bills_post_to_it()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var screen = file.Open<PurchasesLinkedAccountsController>(UIViewType.PurchasesLinkedAccounts);
                Link(screen, DefaultAccountSettingType.TradePayable, Payables);
                screen.SaveChanges(screen.DataList.Cast<IUIObject>());

                // Reopening makes the checks below read what was saved, not what the controller
                // still holds.
                file.Reopen();

                var reopened = file.Open<PurchasesLinkedAccountsController>(UIViewType.PurchasesLinkedAccounts);
                Assert.Equal("Trade Creditors", reopened.DataList.First(a => a.SettingType == DefaultAccountSettingType.TradePayable).Account.AccountName);
                var session = file.Context();
                var bill = (PurchaseEvent)session.CreateService<IIntPurchaseEventService>().GetNewItem();
                bill.CardId = Supplier;
                // The 50 line posts to Freight. The bill total must go to the linked payables
                // account, so that account's balance becomes exactly 50.
                bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = 50m, AccountId = Expense });
                session.CreateService<IIntPurchaseEventService>().InsertItem(bill, out _);
                Assert.Equal(50m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
            }
        }

        [Fact]
        public void Each_screen_saves_only_its_own_purposes_and_a_cleared_account_is_unlinked()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var banking = file.Open<BankingLinkedAccountsController>(UIViewType.BankingLinkedAccounts);
                Link(banking, DefaultAccountSettingType.DirectDepositAccount, Bank);
                Link(banking, DefaultAccountSettingType.SalesGST, Tax);
                banking.SaveChanges(banking.DataList.Cast<IUIObject>());
                // The banking screen was also given a SalesGST account, yet the stored sales tax
                // setting stays empty. This shows the banking screen saves only its own purposes.
                Assert.Null(file.Context().CreateService<IDefaultAccountSettingsService>().GetDefaultAccount(DefaultAccountSettingType.SalesTaxOutputTax).AccountId);
                var sales = file.Open<SalesLinkedAccountsController>(UIViewType.SalesLinkedAccounts);
                // Only the sales screen stores SalesGST, which then reads back as
                // SalesTaxOutputTax.
                Link(sales, DefaultAccountSettingType.SalesGST, Tax);
                sales.SaveChanges(sales.DataList.Cast<IUIObject>());
                var purchases = file.Open<PurchasesLinkedAccountsController>(UIViewType.PurchasesLinkedAccounts);
                Link(purchases, DefaultAccountSettingType.TradePayable, Payables);
                purchases.SaveChanges(purchases.DataList.Cast<IUIObject>());

                file.Reopen();

                var stored = file.Context().CreateService<IDefaultAccountSettingsService>();
                Assert.Equal(Bank, stored.GetDefaultAccount(DefaultAccountSettingType.DirectDepositAccount).AccountId);
                Assert.Equal(Tax, stored.GetDefaultAccount(DefaultAccountSettingType.SalesTaxOutputTax).AccountId);
                Assert.Equal(Payables, stored.GetDefaultAccount(DefaultAccountSettingType.AccountsPayable).AccountId);
                var again = file.Open<PurchasesLinkedAccountsController>(UIViewType.PurchasesLinkedAccounts);
                // Clearing the row and saving removes the stored payables link instead of keeping
                // the old account.
                Link(again, DefaultAccountSettingType.TradePayable, null);
                again.SaveChanges(again.DataList.Cast<IUIObject>());
                Assert.Null(file.Context().CreateService<IDefaultAccountSettingsService>().GetDefaultAccount(DefaultAccountSettingType.AccountsPayable).AccountId);
            }
        }

        [Fact]
        public void The_setup_assistant_saves_the_linked_accounts_chosen_and_leaves_the_others()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // An existing payables link that the assistant must leave alone.
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
                database.Save();
                var step = file.Open<ESABaseLinkedAccount>(UIViewType.ESALinkedAccounts);
                Link(step, DefaultAccountSettingType.AccountsReceivable, Bank);
                // Writes straight to the row's BusinessObject instead of the row's AccountId. The
                // check below expects this change not to be saved and the seeded Payables link to
                // remain.
                step.DataList.First(a => a.SettingType == DefaultAccountSettingType.AccountsPayable).BusinessObject.AccountId = Expense;
                step.SaveChanges(step.DataList.Cast<IUIObject>());

                file.Reopen();

                var reopened = file.Open<ESABaseLinkedAccount>(UIViewType.ESALinkedAccounts);
                // Accounts receivable was linked through the row's AccountId, so it reads back as
                // Cheque Account.
                Assert.Equal("Cheque Account", reopened.DataList.First(a => a.SettingType == DefaultAccountSettingType.AccountsReceivable).Account.AccountName);
                Assert.Equal(Payables, reopened.DataList.First(a => a.SettingType == DefaultAccountSettingType.AccountsPayable).AccountId);
            }
        }
    }
}
