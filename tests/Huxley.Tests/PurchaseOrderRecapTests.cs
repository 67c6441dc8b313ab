/*
 * Checks the journal that receiving items on a purchase order previews and posts, with a linked
 * clearing account for items received but not billed. Setup seeds the accounts, the
 * default-account links, one supplier and one stock item. WidgetOrder records an order through its
 * service, and Receive opens the receive-items screen on that order and sets how many units
 * arrive. Each test follows the same order: seed, order, receive, then either open a recap preview
 * or save, reopen the file and read the stored balances and rows. Loaded pumps the WinForms
 * message loop until a screen's data has loaded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one named collection one at a time, so these tests never
    /// drive the company file alongside another class of the "Company file" collection.
    /// </summary>
    [Collection("Company file")]
    public class PurchaseOrderRecapTests
    {
        /// <summary>
        /// Fixed row ids that Setup inserts and the asserts look up by. Supplier and Widget can
        /// both be 1 because they sit in different tables.
        /// </summary>
        private const int Payables = 1, Inventory = 2, Clearing = 3, Freight = 4, Bank = 5, Supplier = 1, Widget = 1;

        /// <summary>Payables, inventory, a clearing account for items received, freight and a bank account, linked; a supplier and an item.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file, bool linkClearing = true)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Inventory, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
            database.Table<Account>().Add(new Account { Id = Clearing, AccountType = AccountType.Liability, AccountNumber = "2300", Name = "Items Received Not Billed" });
            database.Table<Account>().Add(new Account { Id = Freight, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.PurchaseBank, AccountId = Bank });
            // When linkClearing is false the setting row is still added, but with a null account;
            // the last test relies on this to see a receipt post nothing.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UnclearedInterdepDepositAccount, AccountId = linkClearing ? Clearing : (int?)null });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget", IsInventory = true, InventoriedAcctId = Inventory });
            // Saved once, after every seed row has been added.
            database.Save();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            return database;
        }

        /// <summary>An order of ten widgets at 5.00 with 8.00 freight, recorded through its service.</summary>
        private static int WidgetOrder(OpenCompanyFile file)
        {
            // The order goes through the service rather than the screens, so each test starts from
            // a recorded order id.
            var orders = file.Context().CreateService<IIntPurchaseOrderService>();
            var order = (PurchaseOrder)orders.GetNewItem();
            order.CardId = Supplier;
            order.LayoutType = LayoutType.Item;
            order.Lines.Add(new PurchaseItemLine { LineType = EnterPurchasesLineTypes.Transaction, ItemId = Widget, Description = "Widget", Quantity = 10, UnitPrice = 5m, AccountId = Inventory });
            // With the item line this makes the full order 10 × 5.00 = 50.00 of stock plus 8.00
            // freight, 58.00 in all.
            order.Lines.Add(new PurchaseLine { LineType = EnterPurchasesLineTypes.Freight, Description = "Freight", Amount = 8m, AccountId = Freight });
            return orders.InsertItem(order).Id;
        }

        /// <summary>
        /// Finds the open form of the view type and casts its controller to T, failing the test if
        /// none matches. It then pumps messages up to 500 times, sleeping 10 ms each time (about
        /// five seconds), until the condition holds. It returns the screen whether or not the
        /// condition ever became true.
        /// </summary>
        private static T Loaded<T>(OpenCompanyFile file, UIViewType viewType, Func<T, bool> loaded) where T : class
        {
            var screen = (file.Presenter.GetOpenFormOfType(viewType) as GenericView)?.Controller as T;
            Assert.NotNull(screen);
            for (var i = 0; i < 500 && !loaded(screen); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return screen;
        }

        private static EnterReceiveItemsController Receive(OpenCompanyFile file, int orderId, decimal units)
        {
            // The request names the PurchaseBill view, but the receive-items controller is then
            // looked up under PurchaseReceiveItemsView.
            file.Presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(null, null, EditMode.Create, EnterPurchasesFormType.ReceiveItem, orderId, null, PurchaseRegisterLoadAction.ReceiveOrderItems));
            var screen = Loaded<EnterReceiveItemsController>(file, UIViewType.PurchaseReceiveItemsView, s => s.IsDataRecordLoaded);
            // Single needs exactly one receivable line, so the order's freight line does not
            // appear among the receive lines.
            screen.DataRecord.Lines.Single().ReceiveUnitCount = units;
            return screen;
        }

        /// <summary>
        /// An empty journal fails here rather than passing as trivially balanced.
        /// </summary>
        private static void AssertBalanced(System.Collections.Generic.IList<UIJournalTransactionFlat> journal)
        {
            Assert.NotEmpty(journal);
            Assert.Equal(journal.Sum(l => l.Debit), journal.Sum(l => l.Credit));
        }

        [Fact]
        public void Receive_items_recap_previews_the_units_received_and_the_freight_against_the_clearing_account()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Receives 4 of the 10 ordered widgets.
                var screen = Receive(file, WidgetOrder(file), 4);
                var recap = file.Open<PurchaseOrderReceiveItemRecapController>(UIViewType.PurchaseOrderReceiveItemRecap,
                    new EntityInfo(typeof(UIPurchaseOrderReceiveItemEvent), null, EditMode.Preview, screen.GetRecapParameters("Receive Items"))).JournalList.ToList();

                AssertBalanced(recap);
                // 4 units × 5.00 = 20.00 of stock. The freight is taken in full at 8.00, and the
                // clearing account is credited 20.00 + 8.00 = 28.00.
                Assert.Equal(20m, recap.Single(l => l.AccountId == Inventory).Debit);
                Assert.Equal(8m, recap.Single(l => l.AccountId == Freight).Debit);
                Assert.Equal(28m, recap.Single(l => l.AccountId == Clearing).Credit);
                // A recap is only a preview: no receipt event is stored.
                Assert.Empty(database.Table<ReceiveItemEvent>());
            }
        }

        [Fact]
        public void Order_recap_previews_the_receipt_of_the_order_at_its_line_amounts()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var orderId = WidgetOrder(file);
                var receive = Receive(file, orderId, 4);
                // A receipt of 4 is saved first, so the order recap below must still use the
                // order's own line amounts, not what has been received.
                receive.SaveChanges(new[] { receive.DataRecord });
                file.Reopen();

                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(typeof(IPurchaseOrder), orderId, EditMode.Edit));
                var order = Loaded<EnterPurchasesOrderController>(file, UIViewType.PurchaseOrder, s => s.IsDataRecordLoaded);
                var recap = file.Open<PurchaseOrderRecapController>(UIViewType.PurchaseOrderRecap,
                    new EntityInfo(typeof(UIPurchaseOrderPayment), null, EditMode.Preview, order.GetRecapParameters("Purchase Order"))).JournalList.ToList();

                AssertBalanced(recap);
                // The whole order: 10 × 5.00 = 50.00 of stock, 8.00 freight and 58.00 credited to
                // clearing.
                Assert.Equal(50m, recap.Single(l => l.AccountId == Inventory).Debit);
                Assert.Equal(8m, recap.Single(l => l.AccountId == Freight).Debit);
                Assert.Equal(58m, recap.Single(l => l.AccountId == Clearing).Credit);
            }
        }

        [Fact]
        public void Receipts_post_against_the_clearing_account_the_freight_once_and_the_bill_of_their_order_clears_it_counting_the_stock_once()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var orderId = WidgetOrder(file);
                var receive = Receive(file, orderId, 3);
                receive.SaveChanges(new[] { receive.DataRecord });
                // Closing the forms makes the second Receive call's lookup by view type reach a
                // new receive screen instead of the first one.
                file.Presenter.CloseAllFormsExcept();
                receive = Receive(file, orderId, 1);
                receive.SaveChanges(new[] { receive.DataRecord });

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Reads the presenter's active file each time it is called, so after the later
                // Reopen it sees the new database, not the one captured above.
                Func<int, decimal> balance = id => ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == id).CurrentBalance;
                // 3 + 1 = 4 units × 5.00 = 20.00 of stock. The freight is posted once, not once
                // per receipt, and clearing holds 28.00.
                Assert.Equal(20m, balance(Inventory));
                Assert.Equal(8m, balance(Freight));
                Assert.Equal(28m, balance(Clearing));
                // The two receipts end up as one stored receipt event whose single line holds all
                // 4 units.
                Assert.Equal(4m, database.Table<ReceiveItemEvent>().Single().Lines.Single().UnitCount);
                // The stored event's own preview agrees with the balances: 28.00 credited to
                // clearing.
                var posted = file.Context().CreateService<IReceiveItemEventService>().PreviewEvent(database.Table<ReceiveItemEvent>().Single()).ToList();
                Assert.Equal(28m, posted.Single(l => l.AccountId == Clearing).Credit);

                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                using (var list = file.Open<PurchaseOrdersListController>(UIViewType.PurchaseOrdersList))
                {
                    // Waits up to about five seconds for the order list to fill before taking its
                    // only row.
                    for (var i = 0; i < 500 && list.DataList.Count == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    Assert.True(list.RecordOrderAsBill(list.DataList.Single(), DateTime.Today));
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The bill brings stock to the full 50.00 and empties clearing to 0. Payables
                // carry 50.00 + 8.00 = 58.00 and freight stays at 8.00.
                Assert.Equal(50m, balance(Inventory));
                Assert.Equal(8m, balance(Freight));
                Assert.Equal(0m, balance(Clearing));
                Assert.Equal(58m, balance(Payables));
                // Item movements add up to 10 units worth 50.00, so the stock received earlier is
                // not counted again when the bill is recorded.
                Assert.Equal(10d, database.Table<ItemMovement>().Sum(m => m.Quantity));
                Assert.Equal(50m, database.Table<ItemMovement>().Sum(m => m.Amount));
            }
        }

        [Fact]
        public void Without_a_linked_clearing_account_a_receipt_posts_nothing_and_the_bill_posts_the_stock()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file, false);
                var orderId = WidgetOrder(file);
                var receive = Receive(file, orderId, 4);
                var recap = file.Open<PurchaseOrderReceiveItemRecapController>(UIViewType.PurchaseOrderReceiveItemRecap,
                    new EntityInfo(typeof(UIPurchaseOrderReceiveItemEvent), null, EditMode.Preview, receive.GetRecapParameters("Receive Items"))).JournalList;
                // With no clearing account linked, the receipt recap has no lines at all.
                Assert.Empty(recap);
                receive.SaveChanges(new[] { receive.DataRecord });

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Saving the receipt posts nothing to Inventory, yet the order line still records
                // the 4 units as received.
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Inventory).CurrentBalance);
                // First is the widget line, which WidgetOrder added before the freight line.
                Assert.Equal(4m, database.Table<PurchaseOrder>().Single().Lines.First().Received);

                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                using (var list = file.Open<PurchaseOrdersListController>(UIViewType.PurchaseOrdersList))
                {
                    for (var i = 0; i < 500 && list.DataList.Count == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    Assert.True(list.RecordOrderAsBill(list.DataList.Single(), DateTime.Today));
                }
                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Only the bill posts: 50.00 of stock and 8.00 freight, while the unlinked
                // clearing account stays at 0.
                Assert.Equal(50m, database.Table<Account>().Single(a => a.Id == Inventory).CurrentBalance);
                Assert.Equal(8m, database.Table<Account>().Single(a => a.Id == Freight).CurrentBalance);
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Clearing).CurrentBalance);
            }
        }
    }
}
