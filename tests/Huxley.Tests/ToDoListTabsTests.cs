/*
 * Checks the to-do list tabs and notifications against a company file. Setup seeds accounts, the
 * payables default, one supplier and one item. RecurringBill writes a schedule, a bill or order
 * template, and an action that ties them together, all under one id. Sales seeds four sales in
 * different states. The list controllers are built with background loading off, so DataList is
 * filled on the calling thread. Most tests reopen the file before reading, so the rows seen come
 * from the stored file. Loading the notifications list is where due bills that record themselves
 * get recorded, so those tests check both the list and the stored purchases.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ToDoListTabsTests
    {
        /// <summary>
        /// These are ids in separate tables, which is why Supplier and Widget can both be 1.
        /// </summary>
        private const int Payables = 1, Expense = 2, Inventory = 3, Supplier = 1, Widget = 1;

        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = Inventory, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
            // Points the accounts payable default at the trade creditors account.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget" });
            database.Save();
            return database;
        }

        /// <summary>Stores a recurring bill (or an order) of the supplier due on the date, with an item line or a freight line.</summary>
        private static void RecurringBill(CompanyFileDatabase database, string name, DateTime due, bool item = false, bool automatic = false, int? supplier = Supplier, bool order = false)
        {
            // The order flag picks a PurchaseOrder over a PurchaseEvent. The item line is 2 × 30 =
            // 60 on the inventory account. The freight line is 120 on the expense account, which
            // is the amount later checked on the recorded bill.
            Purchase purchase = order ? (Purchase)new PurchaseOrder() : new PurchaseEvent();
            purchase.CardId = supplier;
            purchase.Lines.Add(item
                ? new PurchaseLine { Description = "Widgets", ItemId = Widget, Quantity = 2, UnitPrice = 30m, Amount = 60m, AccountId = Inventory }
                : new PurchaseLine { Description = "Freight in", Amount = 120m, AccountId = Expense });
            // NextId gives one id that is used for the schedule, the template and the action, so
            // all three refer to each other by the same number. The action's TemplateType has to
            // match the template table chosen below.
            var id = database.NextId<PeriodicSchedule>();
            // IsAutomaticallyRecorded separates a bill that the notifications load records by
            // itself from one that waits on the recurring purchases tab.
            database.Table<PeriodicSchedule>().Add(new PeriodicSchedule { Id = id, Name = name, NextDueDate = due, Frequency = ScheduleFrequency.Monthly, IsAutomaticallyRecorded = automatic });
            if (order)
            {
                database.Table<PurchaseOrderTemplate>().Add(new PurchaseOrderTemplate { Id = id, Event = purchase });
            }
            else
            {
                database.Table<PurchaseEventTemplate>().Add(new PurchaseEventTemplate { Id = id, Event = purchase });
            }
            database.Table<CreateFromTemplateAction>().Add(new CreateFromTemplateAction { Id = id, ScheduleId = id, TemplateId = id, TemplateType = order ? TemplateType.PurchaseOrderSubTransaction : TemplateType.PurchaseBillSubTransaction });
            database.Save();
        }

        private static RecurringPurchasesListController RecurringPurchases(OpenCompanyFile file)
        {
            var toDo = file.Open<ToDoListController>(UIViewType.ToDoList);
            // With background loading off, DataList is loaded synchronously. The list takes the
            // to-do screen's context instead of one of its own.
            var list = new RecurringPurchasesListController { LoadDataOnBackgroundWorker = false };
            list.InitializeController(toDo.Context, EntityInfo.Empty);
            return list;
        }

        private static AccountsReceivableListController Receivables(OpenCompanyFile file)
        {
            var toDo = file.Open<ToDoListController>(UIViewType.ToDoList);
            var list = new AccountsReceivableListController { LoadDataOnBackgroundWorker = false };
            list.InitializeController(toDo.Context, EntityInfo.Empty);
            return list;
        }

        private static void Sales(CompanyFileDatabase database)
        {
            database.Table<Card>().Add(new Card { Id = 7, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Table<Card>().Add(new Card { Id = 8, Type = CardType.Customer, CardID = "C2", Name = "Hill Bakery" });
            // The four sales work out as follows. Sale 1 was due 5 days ago with 70 still owed
            // (100 − 30). Sale 2 is fully paid. Sale 3 was due 2 days ago with 40 owed. Sale 4 is
            // due in 3 days. Only sales 1 and 3 are overdue with a balance.
            database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 7, InvoiceNumber = "00000001", DueDate = DateTime.Today.AddDays(-5), TotalAmount = 100, AmountPaid = 30 });
            database.Table<SaleEvent>().Add(new SaleEvent { Id = 2, CardId = 8, InvoiceNumber = "00000002", DueDate = DateTime.Today.AddDays(-9), TotalAmount = 80, AmountPaid = 80 });
            database.Table<SaleEvent>().Add(new SaleEvent { Id = 3, CardId = 8, InvoiceNumber = "00000003", DueDate = DateTime.Today.AddDays(-2), TotalAmount = 40 });
            database.Table<SaleEvent>().Add(new SaleEvent { Id = 4, CardId = 7, InvoiceNumber = "00000004", DueDate = DateTime.Today.AddDays(3), TotalAmount = 60 });
            database.Save();
        }

        private static NotificationsController Notifications(OpenCompanyFile file)
        {
            var session = (UIContext)file.Context();
            // A current user is set on the session before the notifications controller is
            // initialised over it.
            session.CurrentUser = new User { Id = 1, UserName = "Administrator" };
            var notifications = new NotificationsController { LoadDataOnBackgroundWorker = false };
            notifications.InitializeController(session, EntityInfo.Empty);
            return notifications;
        }

        [Fact]
        public void A_due_bill_that_records_itself_is_recorded_on_its_due_date_and_notified_and_after_reopening_is_due_no_more()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Both bills fell due two days ago, but only the first records itself.
                RecurringBill(database, "Monthly freight", DateTime.Today.AddDays(-2), automatic: true);
                RecurringBill(database, "Asked freight", DateTime.Today.AddDays(-2));

                file.Reopen();

                using (var notifications = Notifications(file))
                {
                    // The single notification is the bill that recorded itself. Its stored bill is
                    // dated on the schedule's due date, not on today.
                    var recorded = notifications.DataList.Single().BusinessObject;
                    Assert.Equal(ActionTemplateType.PurchaseBillTemplate, recorded.ActionType);
                    Assert.Equal(DateTime.Today.AddDays(-2), file.Context().CreateService<IIntPurchaseEventService>().GetItemById(recorded.EventId).DateOccurred);
                }

                // After a second reopen there is no notification, and there is still just one
                // bill, so the due bill was not recorded twice. The bill that waits to be asked
                // for stays on the recurring purchases tab.
                file.Reopen();

                using (var notifications = Notifications(file))
                {
                    Assert.Empty(notifications.DataList);
                }
                Assert.Single(file.Context().CreateService<IIntPurchaseEventService>().GetAllItems());
                using (var list = RecurringPurchases(file))
                {
                    Assert.Equal("Asked freight", list.DataList.Single().Name);
                }
            }
        }

        [Fact]
        public void A_due_bill_that_cannot_be_recorded_stops_the_notifications_with_the_count_and_nothing_is_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // With no supplier, the bill that should record itself cannot be recorded.
                RecurringBill(database, "No supplier", DateTime.Today, automatic: true, supplier: null);
                Exception failure = null;
                using (var notifications = Notifications(file))
                {
                    // The handler is attached before DataList is read, so a failure raised while
                    // the list loads is caught here.
                    notifications.OnDataListLoadFailed += (sender, args) => failure = args.GetException();
                    Assert.Empty(notifications.DataList);
                }
                Assert.IsType<InvalidOperationException>(failure);
                // The message gives the count due and the count that failed, here 1 and 1. The
                // empty purchase list shows that nothing was recorded.
                Assert.Equal("1 recurring transactions were due; 1 of them could not be recorded.", failure.Message);
                Assert.Empty(file.Context().CreateService<IIntPurchaseEventService>().GetAllItems());
            }
        }

        [Fact]
        public void An_overdue_sale_is_on_the_receivables_tab_after_reopening_and_a_paid_or_not_yet_due_one_is_not()
        {
            using (var file = new OpenCompanyFile())
            {
                Sales((CompanyFileDatabase)file.Presenter.ActiveCompanyFile);

                file.Reopen();

                using (var list = Receivables(file))
                {
                    // Only sales 1 and 3 appear, in that order. The first row has a balance of 70
                    // (100 − 30) and is 5 days overdue, counted from its due date five days back.
                    Assert.Equal(new[] { "00000001", "00000003" }, list.DataList.Select(r => r.InvoiceNumber));
                    var first = list.DataList.First();
                    Assert.Equal("Harbour Cafe", first.CardName);
                    Assert.Equal(70m, first.BalanceDue);
                    Assert.Equal(5, first.DaysOverdue);
                }
            }
        }

        [Fact]
        public void Receivables_ticks_outlast_a_reload_but_not_a_reset_and_only_ticked_sales_cards_are_exported()
        {
            using (var file = new OpenCompanyFile())
            {
                Sales((CompanyFileDatabase)file.Presenter.ActiveCompanyFile);
                var exported = Path.GetTempFileName();
                using (var list = Receivables(file))
                {
                    // The first row is ticked. With IsResetData false, ResetData(true) reloads the
                    // list but keeps the tick.
                    list.DataList.First().Checked = true;
                    list.IsResetData = false;
                    list.ResetData(true);
                    Assert.Equal(new[] { "00000001" }, list.CheckedTransactions.Select(r => r.InvoiceNumber));

                    // Only the ticked sale's card appears in the exported file. The other customer
                    // is left out.
                    list.ExportSelectedRecords(exported, "tab");
                    var text = File.ReadAllText(exported);
                    Assert.Contains("Harbour Cafe", text);
                    Assert.DoesNotContain("Hill Bakery", text);

                    // With IsResetData true, the reload clears every tick.
                    list.IsResetData = true;
                    list.ResetData(true);
                    Assert.Equal(0, list.CheckedTransactionCount);
                }
                // The temporary export file is deleted only after the list has been disposed.
                File.Delete(exported);
            }
        }

        [Fact]
        public void A_due_recurring_purchase_is_on_its_tab_after_reopening_and_once_recorded_it_is_not()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // One bill fell due two days ago and one falls due in ten days. Only the due one
                // is listed.
                RecurringBill(database, "Monthly freight", DateTime.Today.AddDays(-2));
                RecurringBill(database, "Later freight", DateTime.Today.AddDays(10));

                file.Reopen();

                using (var list = RecurringPurchases(file))
                {
                    var row = list.DataList.Single();
                    Assert.Equal("Monthly freight", row.Name);
                    Assert.True(list.RecordTransactions(row, DateTime.Today));
                    Assert.Equal(ActionTemplateType.PurchaseBillTemplate, list.LastEventCreated.ActionType);
                    Assert.Equal(Supplier, list.SavedCardId);
                    list.SetDocumentAction(DocumentAction.Email, list.SavedId);
                }

                file.Reopen();

                using (var list = RecurringPurchases(file))
                {
                    // Once the bill is recorded, the schedule is no longer due, so the tab is
                    // empty after reopening.
                    Assert.Empty(list.DataList);
                }
                var bill = file.Context().CreateService<IIntPurchaseEventService>().GetAllItems().Cast<PurchaseEvent>().Single();
                Assert.Equal(DateTime.Today, bill.DateOccurred);
                Assert.Equal(120m, bill.Lines.Single().Amount);
                Assert.Equal(DocumentAction.Email, bill.DocumentAction);
            }
        }

        [Fact]
        public void A_recorded_order_takes_its_layout_from_its_lines_and_the_suppliers_form_only_when_the_layouts_match()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var supplier = database.Table<Card>().Single();
                // The supplier's purchase layout is Column and its printed form is "Item
                // purchase".
                supplier.BuyingDetails = new SupplierBuyingDetails { PurchaseLayout = PurchaseLayoutType.Column, PrintedForm = "Item purchase" };
                database.Save();
                RecurringBill(database, "Widgets", DateTime.Today, true, order: true);
                RecurringBill(database, "Freight", DateTime.Today);

                using (var list = RecurringPurchases(file))
                {
                    // The order has an item line, so its layout is Item. The test treats that as
                    // matching the supplier's Column layout, so the supplier's form name is
                    // returned.
                    Assert.True(list.RecordTransactions(list.DataList.Single(r => r.Name == "Widgets"), DateTime.Today));
                    Assert.Equal(ActionTemplateType.PurchaseOrderTemplate, list.LastEventCreated.ActionType);
                    Assert.Equal(LayoutType.Item, list.SavedLayoutType);
                    Assert.Equal("Item purchase", list.SupplierFormName);

                    // The freight bill has only an account line, so its layout is Service. That
                    // does not match the supplier's layout, so no form name is returned.
                    Assert.True(list.RecordTransactions(list.DataList.Single(r => r.Name == "Freight"), DateTime.Today));
                    Assert.Equal(LayoutType.Service, list.SavedLayoutType);
                    Assert.Null(list.SupplierFormName);
                }
            }
        }
    }
}
