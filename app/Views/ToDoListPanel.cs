using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The To Do List: a tab for each list of things to do, each the list's own screen (its rows
    /// and actions) over the to-do list's session, made when the tab is first shown. A tab whose
    /// work the to-do list keeps in its own way tells the session which tab's work it is.
    /// </summary>
    public class ToDoListPanel : Panel
    {
        private static readonly (UIViewType View, Type Controller, ToDoContainerType? Container)[] Tabs =
        {
            (UIViewType.AccountsReceivableList, typeof(AccountsReceivableListController), null),
            (UIViewType.AccountsPayableList, typeof(AccountsPayableListController), null),
            (UIViewType.SaleOrdersList, typeof(SaleOrdersListController), null),
            (UIViewType.PurchaseOrdersList, typeof(PurchaseOrdersListController), null),
            (UIViewType.RecurringTransactionsList, typeof(RecurringTransactionsListController), ToDoContainerType.Transaction),
            (UIViewType.RecurringTransactions, typeof(RecurringSalesListController), ToDoContainerType.RecurringTransactions),
            (UIViewType.RecurringPurchasesList, typeof(RecurringPurchasesListController), null),
            (UIViewType.Reminders, typeof(RemindersController), null),
            (UIViewType.StockAlertsList, typeof(StockAlertsListController), null),
            (UIViewType.ContactAlertsList, typeof(ContactAlertsListController), ToDoContainerType.ContactLog),
            (UIViewType.ExpiringDiscountsList, typeof(ExpiringDiscountsListController), null),
        };

        public ToDoListPanel(ToDoListController toDo, IMessageBoxAlert alert)
        {
            Dock = DockStyle.Fill;
            var tabs = new TabControl { Dock = DockStyle.Fill, Name = "Tabs" };
            foreach (var tab in Tabs)
            {
                tabs.TabPages.Add(new TabPage(Regex.Replace(tab.View == UIViewType.RecurringTransactions ? "RecurringSales" : tab.View.ToString().Replace("List", ""), "(?<=[a-z])(?=[A-Z])", " ")) { Tag = tab });
            }
            tabs.SelectedIndexChanged += (s, e) => Show(toDo, alert, tabs.SelectedTab);
            Controls.Add(tabs);
            Show(toDo, alert, tabs.SelectedTab);
        }

        /// <summary>The tab's screen, made the first time it is shown; the session then keeps that tab's work.</summary>
        private static void Show(ToDoListController toDo, IMessageBoxAlert alert, TabPage page)
        {
            var tab = ((UIViewType View, Type Controller, ToDoContainerType? Container))page.Tag;
            if (tab.Container != null)
            {
                toDo.SetCurrentContextToDoContainerType(tab.Container.Value);
            }
            if (page.Controls.Count > 0)
            {
                return;
            }
            var controller = (IController)Activator.CreateInstance(tab.Controller);
            // A tab lists its rows as it is shown.
            tab.Controller.GetProperty("LoadDataOnBackgroundWorker")?.SetValue(controller, false);
            controller.InitializeController(toDo.Context, EntityInfo.Empty);
            var view = new GenericView(tab.View, controller, null, false, alert) { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill };
            page.Controls.Add(view);
            view.Show();
        }
    }
}
