/*
 * Drives the main window of an opened company file the way a user does. Each test opens a screen
 * through the Screens menu, a list's buttons or the presenter, then edits its record or controls
 * and presses its buttons. It then reopens the file and checks what was stored, through services.
 * FromScreensMenu clicks the menu item named after the view type and gets the shown view through
 * View from ViewJoinTests. Loaded and WaitFor cover lists and registers that fill in the
 * background. The tests share the "Company file" xUnit collection, so they never run in parallel
 * with each other.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Company;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.ClosePayrollYear;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Screens reached from the program's start (Screens menu, Command Centre, a list's buttons) do their job through the generic view.</summary>
    [Collection("Company file")]
    public class ScreenReachTests
    {
        /// <summary>
        /// The alert is replaced before Show, so messages raised while the window first shows
        /// already reach the failing alert.
        /// </summary>
        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        /// <summary>The screens that the main window's Screens menu offers in its submenus.</summary>
        internal static ToolStripItem[] ScreensMenuItems(OpenCompanyFile file)
        {
            // Only the second level is gathered: the Screens menu's own items are group submenus,
            // and their drop-down items are the screens. Single throws if "&Screens" (the
            // ampersand is the mnemonic marker kept in Text) is missing or doubled.
            return file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Screens").DropDownItems.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).ToArray();
        }

        /// <summary>Opens the screen from the main window's Screens menu, as the user does, and answers its view.</summary>
        internal static GenericView FromScreensMenu(OpenCompanyFile file, UIViewType viewType)
        {
            // The item text must equal the enum member's name, e.g. UIViewType.Account matches an
            // item "Account". Single fails when no submenu, or more than one, lists it.
            ScreensMenuItems(file).Single(i => i.Text == viewType.ToString()).PerformClick();
            return View(file, viewType);
        }

        /// <summary>
        /// A hidden cell cannot be made current in a DataGridView, so the row's first visible cell
        /// is used. Moving the current cell selects the row, so the list's Open or Delete buttons
        /// act on it.
        /// </summary>
        private static void Choose(GenericView list, int row)
        {
            var grid = list.Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid.Rows[row].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        /// <summary>Waits until the list's first loading (in the background) is done.</summary>
        internal static void Loaded(GenericView list)
        {
            var done = false;
            // The event is found by name through reflection; GetEvent returns null when the
            // controller has no such event, and the call then throws. A completion that fired
            // before the handler was attached is never seen.
            list.Controller.GetType().GetEvent("OnDataListLoadCompleted").AddEventHandler(list.Controller, (EventHandler)((sender, e) => done = true));
            WaitFor(() => done);
        }

        [Fact]
        public void Screens_opened_on_nothing_chosen_make_a_new_record_or_change_the_companys_one()
        {
            using (var file = Start())
            {
                var account = (UIAccount)FromScreensMenu(file, UIViewType.Account).DataRecord;
                account.AccountType = AccountType.Expense;
                account.AccountNumber = "6200";
                account.AccountName = "Rent";
                // Record is pressed on the view found again, since the record was only edited
                // through its object.
                Press(View(file, UIViewType.Account), "Record");
                var company = (UICompany)FromScreensMenu(file, UIViewType.CompanyInfo).DataRecord;
                company.CompanyName = "Harbour Traders";
                Press(View(file, UIViewType.CompanyInfo), "Record");

                // Reopening makes the checks read what was written to the file rather than what
                // open screens still hold. Single holds because the file starts with no accounts.
                file.Reopen();
                var session = file.Context();
                Assert.Equal("Rent", session.CreateService<IAccountService>().GetAllItems().Single().Name);
                Assert.Equal("Harbour Traders", session.CreateService<ICompanyService>().GetCompany().CompanyName);
            }
        }

        [Fact]
        public void The_linked_accounts_changed_on_their_screen_are_recorded()
        {
            using (var file = Start())
            {
                // The account is inserted through the service before the screen opens, so it
                // exists when the linked accounts screen builds its rows.
                var payables = file.Context().CreateService<IAccountService>().InsertItem(new Account { AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" }).Id;
                var screen = FromScreensMenu(file, UIViewType.PurchasesLinkedAccounts);
                // The row edited is the TradePayable setting, while the value read back after
                // reopening is the AccountsPayable default account. The test expects the one to be
                // stored as the other.
                Rows(screen).Cast<UIDefaultAccount>().Single(a => a.SettingType == DefaultAccountSettingType.TradePayable).AccountId = payables;
                Press(screen, "Record");

                file.Reopen();
                Assert.Equal(payables, file.Context().CreateService<IDefaultAccountSettingsService>().GetDefaultAccount(DefaultAccountSettingType.AccountsPayable).AccountId);
            }
        }

        [Fact]
        public void A_list_opens_its_rows_on_their_record_screen_and_adds_new_ones()
        {
            using (var file = Start())
            {
                var list = FromScreensMenu(file, UIViewType.AccountList);
                // The first background load is finished before an account is added, so the one-row
                // wait below counts the new account.
                Loaded(list);
                Press(list, "New");
                var account = (UIAccount)View(file, UIViewType.Account).DataRecord;
                account.AccountType = AccountType.Expense;
                account.AccountNumber = "6200";
                account.AccountName = "Rent";
                Press(View(file, UIViewType.Account), "Record");
                // No refresh is pressed: the list shows the recorded account by itself.
                WaitFor(() => Rows(list).Count == 1);
                Choose(list, 0);
                Press(list, "Open");
                // The record's kind shows in its drop-down as the record has it; shown as it is, the record is unchanged (closing it asks nothing).
                Assert.Equal(AccountType.Expense, ((ComboBox)ViewFieldsTests.Field(View(file, UIViewType.Account), null, "Account Type")).SelectedItem);
                // The record opened from the list must not count as changed just from being shown.
                Assert.False(View(file, UIViewType.Account).DataRecord.IsDirty);
                ((UIAccount)View(file, UIViewType.Account).DataRecord).AccountName = "Office Rent";
                Press(View(file, UIViewType.Account), "Record");

                file.Reopen();
                Assert.Equal("Office Rent", file.Context().CreateService<IAccountService>().GetAllItems().Single().Name);
            }
        }

        [Fact]
        public void After_the_print_advices_open_on_a_kind_of_payment_the_next_screen_opens()
        {
            using (var file = Start())
            {
                // The print advices screen is opened straight through the presenter with a kind of
                // payment and no entity type. The next assertion checks the menu can still open
                // another screen with its record afterwards.
                file.Presenter.ShowUIView(UIViewType.PrintAdvicesPrinting, new EntityInfo(null, "Cheque", EditMode.Edit));
                Assert.NotNull(View(file, UIViewType.PrintAdvicesPrinting));

                Assert.NotNull(FromScreensMenu(file, UIViewType.TaxCode).DataRecord);
            }
        }

        [Fact]
        public void A_sales_register_row_opens_on_the_screen_of_its_kind()
        {
            using (var file = Start())
            {
                // Rows are written straight into the tables and saved, without services, so the
                // register has one quote for today to find.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleQuote>().Add(new SaleQuote { Id = 1, CardId = 1, InvoiceNumber = "00000002", DateOccurred = DateTime.Today, TotalAmount = 40m });
                database.Save();
                var register = FromScreensMenu(file, UIViewType.SalesRegister);
                // The register's kind drop-down has no label lookup here; it is found as the only
                // combo box offering Quotes.
                ViewFieldsTests.All(register).OfType<ComboBox>().Single(c => c.Items.Contains(SalesRegisterTypes.Quotes)).SelectedItem = SalesRegisterTypes.Quotes;
                // The register's dates are set on the controller: its filter fields are not this test's.
                ((SalesRegisterController)register.Controller).SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today, ToDate = DateTime.Today });
                ((SalesRegisterController)register.Controller).InvokeUIRefresh();
                // The refresh fills rows in the background, hence the wait instead of an immediate
                // count.
                WaitFor(() => Rows(register).Count > 0);
                Choose(register, 0);
                Press(register, "Open");
                // Opening the chosen row must bring up the quote screen, with the row's invoice
                // number as its record's EventId.
                Assert.Equal("00000002", ((EnterSalesQuoteController)View(file, UIViewType.SaleQuoteView).Controller).DataRecord.EventId);
            }
        }

        [Fact]
        public void The_payroll_year_is_closed_from_the_screens_menu()
        {
            using (var file = Start())
            {
                var settings = file.Context().CreateService<IPayrollSettingsService>();
                var current = settings.GetPayrollSettings();
                // With the current payroll year at 2026, the close screen offers 2026 + 1 = 2027
                // as the new year, and recording it makes 2027 current.
                current.CurrentYear = 2026;
                settings.UpdateItem(current);
                var close = FromScreensMenu(file, UIViewType.CloseAPayrollYear);
                Assert.Equal(2027, ((UICloseAPayrollYear)close.DataRecord).NewYear);
                Press(close, "Record");

                file.Reopen();
                Assert.Equal(2027, file.Context().CreateService<IPayrollSettingsService>().GetPayrollSettings().CurrentYear);
            }
        }

        [Fact]
        public void The_transaction_exchange_rate_screen_with_no_currency_updates_no_rate()
        {
            using (var file = Start())
            {
                // The failing alert throws on an error message, so the update is done without one.
                var rate = FromScreensMenu(file, UIViewType.TransactionExchangeRate);
                // Reaching the assertion shows the press raised no error message, which the alert
                // would have thrown. The screen must also still be open.
                Press(rate, "Update Currency Rate");
                Assert.False(rate.IsDisposed);
            }
        }

        [Fact]
        public void The_layout_chosen_on_a_purchase_quote_is_the_quotes_layout()
        {
            using (var file = Start())
            {
                // The bill view type with an IPurchaseQuote entity opens the purchase quote
                // screen, so the view is looked up under the quote's view type.
                file.Presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(typeof(IPurchaseQuote), null, EditMode.New));
                var quote = View(file, UIViewType.Purchases_EnterNewQuote);
                var layout = (ComboBox)ViewFieldsTests.Field(quote, null, "Enter Purchases Layout Type");
                var record = ((EnterPurchasesQuoteController)quote.Controller).DataRecord;
                Assert.Equal(LayoutType.Service, layout.SelectedItem);
                layout.SelectedIndex = layout.Items.IndexOf(LayoutType.Item);
                // WinForms raises SelectionChangeCommitted only for a user's pick, not for a
                // SelectedIndex set in code. The protected handler is therefore invoked through
                // reflection, so the record takes the layout just as it would from a click.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(layout, new object[] { EventArgs.Empty });
                Assert.Equal(LayoutType.Item, record.EnterPurchasesLayoutType);
            }
        }
    }
}
