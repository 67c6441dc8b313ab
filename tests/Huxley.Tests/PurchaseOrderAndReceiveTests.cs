/*
 * Exercises purchase orders, deposits and item receipts through their controllers and services,
 * and checks each result after the company file is reopened. Setup seeds accounts, default account
 * links, a supplier and an inventory item under fixed ids, then saves them so the screens can read
 * them. OpenOrder and Receive open a screen through the presenter and pump the message loop until
 * its record has loaded. NewOrder fills in an order on its screen, while WidgetOrder records one
 * through the service. Each test saves, reopens and reads the tables back, so its assertions see
 * only what was stored.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class PurchaseOrderAndReceiveTests
    {
        /// <summary>
        /// These are the fixed ids Setup gives its rows; Supplier and Widget share the value 1 with
        /// Payables because they are ids in other tables.
        /// </summary>
        private const int Payables = 1, Expense = 2, Bank = 3, DepositsPaid = 4, Inventory = 5, Supplier = 1, Widget = 1;

        /// <summary>Payables, an expense account, a bank account and a deposits paid account, each linked as such; a supplier.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = DepositsPaid, AccountType = AccountType.Asset, AccountNumber = "1400", Name = "Deposits Paid" });
            // The payables, purchase bank, electronic and deposits paid links are what the order
            // and deposit tests depend on; two of the links point at the same bank account.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.PurchaseBank, AccountId = Bank });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.Electronic, AccountId = Bank });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.DepositsPaid, AccountId = DepositsPaid });
            // Inventory is not linked as a default account; it is named directly as a line account
            // and as an item's inventoried account.
            database.Table<Account>().Add(new Account { Id = Inventory, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget", IsInventory = true });
            database.Save();
            // The alert is replaced only after saving, and the tests set it again after each
            // Reopen before they open another screen.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            return database;
        }

        /// <summary>The order screen as the enter purchases screen opens it for the purchase asked for.</summary>
        private static EnterPurchasesOrderController OpenOrder(OpenCompanyFile file, EntityInfo entityInfo)
        {
            // The request goes through the PurchaseBill view, yet the screen is looked up as the
            // open PurchaseOrder form; if either the form or its controller has another type the
            // cast chain yields null, which the assert catches.
            file.Presenter.ShowUIView(UIViewType.PurchaseBill, entityInfo);
            var screen = (file.Presenter.GetOpenFormOfType(UIViewType.PurchaseOrder) as GenericView)?.Controller as EnterPurchasesOrderController;
            Assert.NotNull(screen);
            // Waits up to 500 passes of 10 ms, about five seconds, pumping events so loading can
            // finish; if loading never finishes, the screen is returned unloaded and the later
            // asserts fail.
            for (var i = 0; i < 500 && !screen.IsDataRecordLoaded; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return screen;
        }

        private static EnterPurchasesOrderController NewOrder(OpenCompanyFile file, decimal amount, decimal deposit)
        {
            // Create mode with no entity type or id and the Order form type opens a blank order.
            var screen = OpenOrder(file, new EntityInfo(null, null, EditMode.Create, EnterPurchasesFormType.Order));
            screen.DataRecord.BusinessObject.CardId = Supplier;
            screen.SetSelectedCard(Supplier);
            // AddNewLine's result is cast to reach Description and the business object; the line
            // is a plain transaction line posted to the expense account.
            var line = (UIEnterPurchasesLine)screen.AddNewLine(EnterPurchasesLineTypes.Transaction);
            line.Description = "Crates";
            line.BusinessObject.AccountId = Expense;
            line.Amount = amount;
            // The deposit goes in as paid today, so the balance due is the amount less the
            // deposit: 200 less 50 leaves 150.
            screen.DataRecord.PaidToday = deposit;
            return screen;
        }

        [Fact]
        public void An_order_entered_with_a_deposit_is_kept_unposted_and_reopens_with_the_deposit_paid()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var screen = NewOrder(file, 200m, 50m);
                Assert.Equal(150m, screen.DataRecord.BalanceDue);
                screen.SaveChanges(new[] { screen.DataRecord });

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var order = database.Table<PurchaseOrder>().Single();
                Assert.Equal(200m, order.TotalAmount);
                Assert.Equal(50m, order.AmountPaid);
                Assert.Equal(PurchaseOrderStatus.Open, order.Status);
                // An unposted order leaves the expense account at 0, while the deposit moves 50
                // out of the bank (-50) into deposits paid (+50).
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Expense).CurrentBalance);
                Assert.Equal(-50m, database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(50m, database.Table<Account>().Single(a => a.Id == DepositsPaid).CurrentBalance);
                // The deposit is stored as a pay-bill event whose single order line points back to
                // the order.
                Assert.Equal(order.Id, database.Table<PayBillEvent>().Single().Lines.OfType<PayBillToPurchaseOrderLine>().Single().PurchaseOrderId);

                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                // An existing order is opened in Edit mode by entity type and id, with no form
                // type given.
                var reopened = OpenOrder(file, new EntityInfo(typeof(IPurchaseOrder), order.Id, EditMode.Edit));
                Assert.Equal("Crates", reopened.DataRecord.Lines.Single().Description);
                // Once reloaded, the deposit shows as paid to date rather than paid today, and the
                // balance due stays at 150.
                Assert.Equal(50m, reopened.DataRecord.PaidToDate);
                Assert.Equal(150m, reopened.DataRecord.BalanceDue);
            }
        }

        [Fact]
        public void A_deposit_over_what_the_order_comes_to_is_refused_and_nothing_is_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // A deposit of 100 on an order of 80 must make SaveChanges throw.
                var screen = NewOrder(file, 80m, 100m);
                Assert.ThrowsAny<Exception>(() => screen.SaveChanges(new[] { screen.DataRecord }));

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // After reopening, neither the order nor a pay-bill event may exist, so a refused
                // save stores nothing.
                Assert.Empty(database.Table<PurchaseOrder>());
                Assert.Empty(database.Table<PayBillEvent>());
            }
        }

        /// <summary>An order of ten widgets at 5.00, recorded through its service.</summary>
        private static int WidgetOrder(OpenCompanyFile file)
        {
            // WidgetOrder skips the screen and records the order through the service; the line is
            // ten widgets at 5.00, 50 in all, on the inventory account.
            var orders = file.Context().CreateService<IIntPurchaseOrderService>();
            var order = (PurchaseOrder)orders.GetNewItem();
            order.CardId = Supplier;
            order.LayoutType = LayoutType.Item;
            order.Lines.Add(new PurchaseItemLine { LineType = EnterPurchasesLineTypes.Transaction, ItemId = Widget, Description = "Widget", Quantity = 10, UnitPrice = 5m, AccountId = Inventory });
            return orders.InsertItem(order).Id;
        }

        private static EnterReceiveItemsController Receive(OpenCompanyFile file, int orderId, decimal units)
        {
            // The ReceiveItem form type, together with the order id and the ReceiveOrderItems
            // action, loads the order's outstanding lines onto the receive items screen.
            file.Presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(null, null, EditMode.Create, EnterPurchasesFormType.ReceiveItem, orderId, null, PurchaseRegisterLoadAction.ReceiveOrderItems));
            var screen = (file.Presenter.GetOpenFormOfType(UIViewType.PurchaseReceiveItemsView) as GenericView)?.Controller as EnterReceiveItemsController;
            Assert.NotNull(screen);
            for (var i = 0; i < 500 && !screen.IsDataRecordLoaded; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Single assumes the order has exactly one line, which is true of WidgetOrder's
            // orders.
            screen.DataRecord.Lines.Single().ReceiveUnitCount = units;
            return screen;
        }

        [Fact]
        public void Items_received_on_an_order_are_in_stock_and_marked_received_on_the_order_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var orderId = WidgetOrder(file);
                var screen = Receive(file, orderId, 4);
                // On the first receipt the screen shows all 10 units ordered; 4 of them are
                // received.
                Assert.Equal(10m, screen.DataRecord.Lines.Single().PurchaseOrderUnitCount);
                screen.SaveChanges(new[] { screen.DataRecord });

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var order = database.Table<PurchaseOrder>().Single();
                // Receiving 4 of 10 units leaves the order partial and makes one stock movement of
                // 4 units worth 20, which is 4 at 5.00.
                Assert.Equal(4m, order.Lines.Single().Received);
                Assert.Equal(PurchaseOrderStatus.Partial, order.Status);
                var movement = database.Table<ItemMovement>().Single();
                Assert.Equal(4d, movement.Quantity);
                Assert.Equal(20m, movement.Amount);
                Assert.Equal(4m, database.Table<ReceiveItemEvent>().Single(r => r.PurchaseOrderId == orderId).Lines.Single().UnitCount);

                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                // A second receipt screen offers the 6 units still to come (10 less 4); it is
                // never saved, and the forms are closed before the order is billed.
                var next = Receive(file, orderId, 6);
                Assert.Equal(6m, next.DataRecord.Lines.Single().PurchaseOrderUnitCount);
                file.Presenter.CloseAllFormsExcept();

                // The bill the order becomes takes in only the units not received yet.
                using (var list = file.Open<PurchaseOrdersListController>(UIViewType.PurchaseOrdersList))
                {
                    // Polls the list for up to about five seconds until it has rows; Single then
                    // needs exactly one order.
                    for (var i = 0; i < 500 && list.DataList.Count == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    Assert.True(list.RecordOrderAsBill(list.DataList.Single(), DateTime.Today));
                }
                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Sorting by id puts the receipt's 4 units before the bill's 6, and 20 plus 30
                // makes 50, the value of all ten units at 5.00.
                Assert.Equal(new[] { 4d, 6d }, database.Table<ItemMovement>().OrderBy(m => m.Id).Select(m => m.Quantity).ToArray());
                Assert.Equal(50m, database.Table<ItemMovement>().Sum(m => m.Amount));
            }
        }

        [Fact]
        public void Receiving_more_than_is_still_to_come_on_the_order_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var orderId = WidgetOrder(file);
                // Eleven units exceed the 10 still to come, so validation reports an error and
                // SaveChanges must throw.
                var screen = Receive(file, orderId, 11);
                Assert.Equal(Severity.Error, screen.ValidateReceiveUnitCount().Severity);
                Assert.ThrowsAny<Exception>(() => screen.SaveChanges(new[] { screen.DataRecord }));

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // After reopening, nothing is marked received and no stock has moved.
                Assert.Equal(0m, database.Table<PurchaseOrder>().Single().Lines.Single().Received);
                Assert.Empty(database.Table<ItemMovement>());
            }
        }

        [Fact]
        public void An_item_short_of_its_alert_level_is_on_the_stock_alerts_tab_and_ordered_there_from_its_supplier()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var widget = database.Table<Item>().Single();
                // The item is made bought from the supplier and given an inventory account; the
                // stock order made below takes these as its card and line account.
                widget.IsBought = true;
                widget.PrimarySupplierId = Supplier;
                widget.InventoriedAcctId = Inventory;
                ((InventoriedItem)widget.InventoriedItem).MinimumLevelForReinventoryAlert = 5;
                // Two units worth 8 are in stock against an alert level of 5, so the alert asks
                // for 3 units.
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = Widget, Date = DateTime.Today, Reference = "PURCHASE 00000001", Quantity = 2, Amount = 8m });
                database.Save();

                var alerts = file.Open<StockAlertsListController>(UIViewType.StockAlertsList);
                // A fixed pump of about 200 ms lets the list open; turning off the background
                // worker then lets ResetData fill DataList before the next line reads it.
                for (var i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                alerts.LoadDataOnBackgroundWorker = false;
                alerts.ResetData();
                var row = alerts.DataList.Single();
                Assert.Equal(3d, row.ToOrder);
                row.Checked = true;
                // Only checked rows are passed in, and the call returns true once the order is
                // built.
                Assert.True(alerts.OrderBuildItem(alerts.CheckedTransactions.ToList(), DateTime.Today, true));

                file.Reopen();
                var order = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseOrder>().Single();
                Assert.Equal(Supplier, order.CardId);
                Assert.Equal(Widget, order.Lines.Single().ItemId);
                Assert.Equal(3m, order.Lines.Single().Quantity);
                // The asserted total of 12 matches 3 units at 4.00, the 8 in stock spread over 2
                // units.
                Assert.Equal(12m, order.TotalAmount);
                Assert.Equal(Inventory, order.Lines.Single().AccountId);
            }
        }
    }
}
