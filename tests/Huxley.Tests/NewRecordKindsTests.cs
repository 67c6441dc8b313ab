/*
 * Opens a new company file on the Command Centre and checks that new records come out as the kind
 * that was chosen. This covers cards made from the card list or the card screen, sales and
 * purchases switched by their Kind drop-down or started from a register list, and deposits, slips
 * and liabilities opened ready for entry. Start, WithCard, Click, Loaded and Record are the shared
 * steps. Loaded must come before typing into a screen, since the screen's data record arrives in
 * the background. Each test reopens the file and reads the saved rows straight from the database
 * tables.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A new record of the kind chosen, from the Command Centre, the Screens menu and a list's New, recorded and read back after reopening.</summary>
    [Collection("Company file")]
    public class NewRecordKindsTests
    {
        internal static OpenCompanyFile Start()
        {
            var file = LedgerBankingJobsTests.NewFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            // The window is shown and the Command Centre opened before returning, since Click
            // finds its buttons in that view.
            file.Window.Show();
            file.Presenter.ShowUIView(UIViewType.CommandCentre, EntityInfo.Empty);
            return file;
        }

        /// <summary>Clicks the Command Centre's button on the first tab that has it.</summary>
        internal static void Click(OpenCompanyFile file, string name)
        {
            // Find searches all nested controls by name. The button's parent's parent is cast to a
            // TabPage, and that cast throws if the button sits anywhere else.
            var button = View(file, UIViewType.CommandCentre).Controls.Find(name, true).OfType<Button>().First();
            var page = (TabPage)button.Parent.Parent;
            ((TabControl)page.Parent).SelectedTab = page;
            button.PerformClick();
        }

        /// <summary>Picks the item of that text in the drop-down beside the label.</summary>
        internal static void Choose(GenericView view, string label, string text)
        {
            var choice = (ComboBox)ViewFieldsTests.Field(view, null, label);
            // FindIndex gives -1 when no item has that text, and setting SelectedIndex to -1
            // clears the choice instead of throwing, so a misspelt text only shows up later as a
            // wrong record.
            choice.SelectedIndex = choice.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == text);
        }

        internal static GenericView Loaded(OpenCompanyFile file, UIViewType viewType)
        {
            // The null-conditionals keep it waiting while the view is not yet open; the cast
            // throws if the controller does not implement IControllerBusinessObject.
            WaitFor(() => ((IControllerBusinessObject)View(file, viewType)?.Controller)?.GetDataRecord() != null);
            return View(file, viewType);
        }

        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>The new sale or purchase of that screen for card C1, with a line of that amount on the first account of that type; recorded.</summary>
        internal static void Record(OpenCompanyFile file, UIViewType viewType, AccountType accountType, decimal amount)
        {
            var view = Loaded(file, viewType);
            // The card's text is its CardID and Name joined by two spaces, matching the card
            // WithCard saves.
            Choose(view, "Card", "C1  Harbour Cafe");
            Press(view, "Add Line");
            var line = view.Controls.OfType<DataGridView>().Single().Rows[0];
            // Takes the first non-header account of that type from the table, then the first combo
            // item ending with its name, so the line posts to that account.
            var account = Database(file).Table<Account>().First(a => a.AccountType == accountType && !a.IsHeader).Name;
            line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith(account));
            line.Cells["Amount"].Value = amount;
            Press(view, "Record");
        }

        internal static OpenCompanyFile WithCard(CardType type)
        {
            var file = Start();
            // The card is written straight to the table and saved, so it is there before any
            // screen loads its card list.
            Database(file).Table<Card>().Add(new Card { Id = 1, Type = type, CardID = "C1", Name = "Harbour Cafe" });
            Database(file).Save();
            return file;
        }

        [Fact]
        public void A_card_is_made_of_the_kind_chosen_on_the_card_list_or_picked_on_a_new_card()
        {
            using (var file = Start())
            {
                Click(file, "CardList");
                // The kind chosen on the list is carried into the card that New opens, so Dockside
                // Supplies needs no kind of its own.
                Choose(View(file, UIViewType.CardList), "Kind", "Supplier");
                Press(View(file, UIViewType.CardList), "New");
                ViewFieldsTests.Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Dockside Supplies";
                Press(View(file, UIViewType.Card), "Record");
                Click(file, "Card");
                Choose(Loaded(file, UIViewType.Card), "Kind", "Customer");
                ViewFieldsTests.Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Harbour Cafe";
                Press(View(file, UIViewType.Card), "Record");

                file.Reopen();
                var cards = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Card>();
                // Each name is looked up on its own with Single, so a duplicate or missing card
                // fails the test; the expected types are Customer for Harbour Cafe and Supplier
                // for Dockside Supplies.
                Assert.Equal(new[] { CardType.Customer, CardType.Supplier }, new[] { "Harbour Cafe", "Dockside Supplies" }.Select(n => cards.Single(c => c.Name == n).Type).ToArray());
            }
        }

        [Fact]
        public void A_new_sale_picked_as_an_order_is_recorded_as_one_the_registers_new_order_listed_on_it_and_its_quotes_make_a_quote()
        {
            using (var file = WithCard(CardType.Customer))
            {
                Click(file, "SaleInvoice");
                Choose(Loaded(file, UIViewType.SaleInvoiceView), "Kind", EnterSalesFormType.SaleOrder.ToString());
                // Picking the order kind closes the invoice screen and opens the order screen in
                // its place as the active child window.
                Assert.Null(View(file, UIViewType.SaleInvoiceView));
                Assert.Same(Loaded(file, UIViewType.SaleOrderView), file.Window.ActiveMdiChild);
                Record(file, UIViewType.SaleOrderView, AccountType.Revenue, 80m);
                Click(file, "SalesRegister");
                // The open order is listed owing its total, as on its screen.
                Choose(View(file, UIViewType.SalesRegister), "List Type", "Orders");
                SalesPurchasesReachTests.Choose<UISaleRegister>(View(file, UIViewType.SalesRegister), r => r.BalanceDue == 80m);
                // An order recorded from its New is listed on the register still open, as on Search's list.
                Press(View(file, UIViewType.SalesRegister), "New");
                // Recorded from the register's New, the order of 30 should appear on the register
                // straight away and again after Search.
                Record(file, UIViewType.SaleOrderView, AccountType.Revenue, 30m);
                SalesPurchasesReachTests.Choose<UISaleRegister>(View(file, UIViewType.SalesRegister), r => r.BalanceDue == 30m);
                Press(View(file, UIViewType.SalesRegister), "Search");
                SalesPurchasesReachTests.Choose<UISaleRegister>(View(file, UIViewType.SalesRegister), r => r.BalanceDue == 30m);
                Choose(View(file, UIViewType.SalesRegister), "List Type", "Quotes");
                Press(View(file, UIViewType.SalesRegister), "New");
                Assert.Equal(EditMode.New, Loaded(file, UIViewType.SaleQuoteView).Controller.EntInfo.Mode);

                file.Reopen();
                Assert.Equal(new[] { 80m, 30m }, Database(file).Table<SaleOrder>().Select(o => o.Lines.Single().Amount));
            }
        }

        [Fact]
        public void The_purchase_registers_orders_make_an_order_which_of_the_service_layout_receives_no_items_and_a_new_bill_picked_as_received_items_opens_them()
        {
            using (var file = WithCard(CardType.Supplier))
            {
                Click(file, "PurchaseRegister");
                Choose(View(file, UIViewType.PurchaseRegister), "List Type", "Orders");
                Press(View(file, UIViewType.PurchaseRegister), "New");
                Record(file, UIViewType.PurchaseOrder, AccountType.Expense, 45m);
                Click(file, "PurchaseBill");
                // Picking Receive Item on a new bill swaps the bill for a receive items screen
                // opened in New mode.
                Choose(Loaded(file, UIViewType.PurchaseBillView), "Kind", EnterPurchasesFormType.ReceiveItem.ToString());
                Assert.Equal(EditMode.New, Loaded(file, UIViewType.PurchaseReceiveItemsView).Controller.EntInfo.Mode);

                file.Reopen();
                Assert.Equal(45m, Database(file).Table<PurchaseOrder>().Single().Lines.Single().Amount);
                // The order, of the Service layout, has no items to receive: Receive Items opens no receipt.
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.PurchaseRegister);
                SalesPurchasesReachTests.Choose<UIPurchaseRegister>(register, r => r.PurchaseType == "Order" && r.BalanceDue == 45m);
                // The Service layout order has lines with amounts but no items, so Receive Items
                // throws and no receipt screen is left open.
                Assert.Equal("The order has no items to receive.", Assert.Throws<InvalidOperationException>(() => Press(register, "Receive Items")).Message);
                Assert.Null(View(file, UIViewType.PurchaseReceiveItemsView));
            }
        }

        [Fact]
        public void The_bank_deposit_opens_on_a_new_deposit_from_the_command_centre_as_slips_and_pay_liabilities_do_from_the_screens_menu()
        {
            using (var file = Start())
            {
                var undeposited = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1210");
                var income = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Id;
                // A receipt of 100 is put straight into the 1210 account through the service,
                // giving the deposit screen one row to tick.
                file.Context().CreateService<IIntCashReceiptEventService>().InsertItem(new CashReceipt { AccountId = undeposited, ReceivedAmount = 100m, DateOccurred = DateTime.Today, Lines = { new CashReceiptLine { AccountId = income, Amount = 100m } } });
                Click(file, "BankDeposit");
                var deposit = Loaded(file, UIViewType.BankDeposit);
                // Ticking the first row's DepositCheckState includes that receipt in the deposit.
                deposit.Controls.OfType<DataGridView>().First().Rows[0].Cells[nameof(UIPrepareBankDepositSummary.DepositCheckState)].Value = true;
                Press(deposit, "Record");
                foreach (var screen in new[] { UIViewType.ActivitySlip, UIViewType.PayrollLiabilities })
                {
                    Assert.Contains("Record", Buttons(ScreenReachTests.FromScreensMenu(file, screen)).Select(b => b.Text));
                    Assert.Equal(EditMode.New, Loaded(file, screen).Controller.EntInfo.Mode);
                }

                file.Reopen();
                // Only the inserted receipt sits on the 1210 account, so the one other receipt,
                // expected at 100, comes from the recorded deposit; Single fails if there are none
                // or several.
                Assert.Equal(100m, Database(file).Table<CashReceipt>().Single(r => r.AccountId != undeposited).ReceivedAmount);
            }
        }
    }
}
