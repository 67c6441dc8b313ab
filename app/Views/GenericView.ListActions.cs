using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// What screens' own views did around their lists and records: show the rows a controller keeps
    /// in its view controller, once loaded; give a list its filter; act on the ticked rows (print,
    /// save, record) and ask the date an action takes; hand a field's change to the controller; and
    /// answer what a dialog's controller closes it with.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The action each list screen takes on its ticked (or changed) rows.</summary>
        private static readonly Dictionary<Type, string> ListActions = new Dictionary<Type, string>
        {
            { typeof(UI.Controllers.Banking.PrintAdvicesPrintingController), "Print" },
            { typeof(UI.Controllers.Banking.PrintingChequesController), "Print" },
            { typeof(UI.Controllers.Payroll.PrintPaySlipsController), "Print" },
            { typeof(UI.Controllers.Sales.PrintInvoicesPrintingController), "Print" },
            { typeof(UI.Controllers.Sales.PrintReceiptsPrintingController), "Print" },
            { typeof(UI.Controllers.Sales.PrintStatementsPrintingController), "Print" },
            { typeof(UI.Controllers.SalesAndPurchases.PrintPurchasesPrintingController), "Print" },
            { typeof(UI.Controllers.InventoryItems.SetItemPricesListController), "Save" },
            { typeof(UI.Controllers.ToDoList.RecurringSalesListController), "Record" },
            { typeof(UI.Controllers.ToDoList.RecurringTransactionsListController), "Record" },
        };

        /// <summary>
        /// The print screens whose view printed the ticked rows itself, on the form the controller
        /// chooses for its filter, before the controller marks them printed; the other print
        /// screens' sessions print the rows as they are saved.
        /// </summary>
        private static readonly Dictionary<Type, Func<IController, UIFormTemplateDefinition>> ViewPrintedForms = new Dictionary<Type, Func<IController, UIFormTemplateDefinition>>
        {
            { typeof(UI.Controllers.Banking.PrintingChequesController), c => { var cheques = (UI.Controllers.Banking.PrintingChequesController)c; cheques.SetFormTemplate(); return cheques.PrintChequesFilter.SelectedFormforCheque; } },
            { typeof(UI.Controllers.Payroll.PrintPaySlipsController), c => { var slips = (UI.Controllers.Payroll.PrintPaySlipsController)c; slips.SetFilterParameter(); return slips.PrintEmailPaySlipsFilter.FormTemplateDefinition; } },
        };

        /// <summary>The rows a controller keeps in its view controller (the payroll category lists, Find Transactions).</summary>
        private static IList ViewControllerRows(IController controller)
        {
            return (controller as UI.Controllers.Base.BaseController)?.ViewController?.DataView;
        }

        /// <summary>
        /// A list screen whose controller takes its filter from its view (Set…Filter of a filter
        /// object) is given the filter it was opened with, or the one the controller keeps or
        /// offers, or a new one, before its list is read; one that reads its list by the Filter it holds (the in tray's links) shows that.
        /// </summary>
        private static object GiveSearchFilter(IController controller, EntityInfo entityInfo)
        {
            var set = SearchFilterSetter(controller);
            if (set == null)
            {
                return controller.GetType().GetProperty("Filter")?.GetValue(controller);
            }
            var type = set.GetParameters()[0].ParameterType;
            var offered = controller.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == type && p.GetIndexParameters().Length == 0)?.GetValue(controller)
                ?? controller.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.ReturnType == type && m.GetParameters().Length == 0)?.Invoke(controller, null);
            var filter = entityInfo.Parameters?.FirstOrDefault(type.IsInstanceOfType) ?? offered ?? Activator.CreateInstance(type);
            set.Invoke(controller, new[] { filter });
            return filter;
        }

        /// <summary>The filter a list's controller holds as a property of its own (no Set…Filter), given back to it by Search: the bank register's account and dates.</summary>
        private static readonly Dictionary<Type, string> HeldFilters = new Dictionary<Type, string>
        {
            { typeof(UI.Controllers.Banking.BankRegisterController), nameof(UI.Controllers.Banking.BankRegisterController.BankRegisterFilter) },
        };

        private static MethodInfo SearchFilterSetter(IController controller)
        {
            if (HeldFilters.TryGetValue(controller.GetType(), out var held))
            {
                return controller.GetType().GetProperty(held).GetSetMethod();
            }
            return controller.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name.StartsWith("Set") && m.Name.EndsWith("Filter") && m.GetParameters().Length == 1
                && m.GetParameters()[0].ParameterType.IsClass && !typeof(IUIObject).IsAssignableFrom(m.GetParameters()[0].ParameterType)
                && (m.GetParameters()[0].ParameterType.GetConstructor(Type.EmptyTypes) != null || controller.GetType().GetProperties().Any(p => p.PropertyType == m.GetParameters()[0].ParameterType)));
        }

        /// <summary>
        /// The filter's fields over the list and a Search button that gives it to the controller again
        /// and lists anew; a filter of plain choices (Set…Filter of enums, such as the budget's year and
        /// kind of account) is a drop-down for each, given to the controller on each change.
        /// </summary>
        private void AddSearchFields(FlowLayoutPanel buttons, object filter)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            _searchFilter = filter;
            if (filter != null)
            {
                panel.Controls.Add(CreateFieldGroup(filter.GetType().Name, filter));
                AddButton(buttons, "Search", () => Perform(() => { SearchFilterSetter(Controller)?.Invoke(Controller, new[] { filter }); Relist(); }));
            }
            var choose = Controller.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name.StartsWith("Set") && m.Name.EndsWith("Filter") && m.GetParameters().Length > 1 && m.GetParameters().All(p => p.ParameterType.IsEnum));
            if (choose != null)
            {
                var choices = choose.GetParameters().Select(p => new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, DataSource = Enum.GetValues(p.ParameterType), BindingContext = new BindingContext() }).ToList();
                foreach (var (parameter, choice) in choose.GetParameters().Zip(choices, (p, c) => (p, c)))
                {
                    choice.SelectedIndexChanged += (sender, e) => Perform(() => { choose.Invoke(Controller, choices.Select(c => c.SelectedItem).ToArray()); Relist(); });
                    panel.Controls.Add(new Label { Text = SplitWords(parameter.Name), AutoSize = true, Anchor = AnchorStyles.Left });
                    panel.Controls.Add(choice);
                }
            }
            if (panel.Controls.Count > 0)
            {
                Controls.Add(panel);
            }
        }

        /// <summary>The filter the Search button gives the controller; a list type chosen gives it again, as the list learns its type with it (the registers).</summary>
        private object _searchFilter;

        /// <summary>
        /// The list read again from the controller (which may have made a new one) and shown; a controller with its own refresh
        /// (the sales and purchases registers' InvokeUIRefresh, which lets go the rows their context keeps) reads anew by it.
        /// </summary>
        private void Relist()
        {
            // A list closed meanwhile (Find Transactions closed before the transaction it opened is recorded) has nothing to show.
            if (IsDisposed)
            {
                return;
            }
            var view = (Controller as UI.Controllers.Base.BaseController)?.ViewController;
            if (ReadAnew.TryGetValue(Controller.GetType(), out var readAnew))
            {
                readAnew(Controller);
            }
            var refresh = Controller.GetType().GetMethod("InvokeUIRefresh", Type.EmptyTypes);
            if (refresh != null)
            {
                refresh.Invoke(Controller, null);
            }
            else if (view != null)
            {
                view.RefreshDataView();
            }
            else
            {
                Controller.GetType().GetMethod("ResetData", new[] { typeof(bool) })?.Invoke(Controller, new object[] { true });
            }
            ShowList();
        }

        /// <summary>The grid shows the controller's list as it is now: anew where the controller made another.</summary>
        private void ShowList()
        {
            var list = ViewControllerRows(Controller) ?? ReadProperty(ShownLists.TryGetValue(Controller.GetType(), out var shown) ? shown.List : "DataList");
            if (list != null && _grid != null && !ReferenceEquals(list, (_grid.DataSource as SharedRows)?.Rows ?? _grid.DataSource))
            {
                _grid.DataSource = list is IList rows ? SharedRows.Of(rows) : list;
            }
            RefreshData();
        }

        /// <summary>Buttons for what the list does with its ticked rows, and for its actions that take a date with the row chosen or the ticked rows.</summary>
        private void AddListActions(FlowLayoutPanel buttons, IList list, object searchFilter)
        {
            AddSearchFields(buttons, searchFilter);
            // A list loaded in the background is shown once its load ends.
            var loaded = ReferenceEquals(list, ReadProperty("DataList")) ? Controller.GetType().GetEvent("OnDataListLoadCompleted") : null;
            loaded?.AddEventHandler(Controller, (EventHandler)((sender, e) => { if (!IsDisposed) Perform(ShowList); }));
            if (ListActions.TryGetValue(Controller.GetType(), out var action))
            {
                AddButton(buttons, action, () => Perform(() => ActOnTicked(list)));
            }
            var itemType = ListBindingHelper.GetListItemType(list);
            foreach (var method in Controller.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => TakesDate(m, itemType)))
            {
                AddButton(buttons, SplitWords(method.Name), () => Perform(() => InvokeWithDate(method, list, itemType)));
            }
        }

        /// <summary>
        /// The ticked rows are printed, saved or recorded through the controller's SaveChanges (on the
        /// date asked for, where the list records on a date); a print screen whose view printed them
        /// prints them on its form first, and one that marks them printed itself does so.
        /// </summary>
        private void ActOnTicked(IList list)
        {
            var type = Controller.GetType();
            var date = type.GetProperty("SelectedTransactionDate", typeof(DateTime));
            if (date != null)
            {
                var chosen = AskDate();
                if (chosen == null)
                {
                    return;
                }
                date.SetValue(Controller, chosen.Value);
            }
            if (ViewPrintedForms.TryGetValue(type, out var form))
            {
                var ticked = list.OfType<IUICheckable>().Where(r => r.Checked).Select(r => new FormPrintingParams((int)r.GetType().GetProperty("Id").GetValue(r))).ToList();
                var context = Controller.Context;
                while (context is UIChildContext child)
                {
                    context = child.ParentContext;
                }
                if (ticked.Any())
                {
                    Printer.Print(((UIContext)context).Database.FilePath, form(Controller).BusinessObject, ticked);
                }
            }
            // The statements' printing tab queues its rows only while it is the tab shown, as it is here.
            type.GetProperty("isTabActivated")?.SetValue(Controller, true);
            var mark = type.GetMethod("SaveSelectedDocumentActions", Type.EmptyTypes);
            if (mark != null)
            {
                mark.Invoke(Controller, null);
            }
            else
            {
                type.GetMethod("SaveChanges", new[] { typeof(IEnumerable<IUIObject>) }).Invoke(Controller, new object[] { list.Cast<IUIObject>().ToList() });
            }
            type.GetMethod("ResetData", new[] { typeof(bool) })?.Invoke(Controller, new object[] { true });
            RefreshData();
        }

        /// <summary>A list's action that takes a date with one row or with the rows ticked (paying bills, recording orders or reminders).</summary>
        private static bool TakesDate(MethodInfo method, Type itemType)
        {
            var types = method.GetParameters().Select(p => p.ParameterType).ToList();
            return types.Count == 2 && types.Contains(typeof(DateTime)) && types.Any(t => t != typeof(object) && t.IsAssignableFrom(itemType) || t == typeof(IEnumerable<>).MakeGenericType(itemType));
        }

        /// <summary>Asks the date and calls the action with the row chosen, or the rows ticked; then lists again.</summary>
        private void InvokeWithDate(MethodInfo method, IList list, Type itemType)
        {
            var date = AskDate();
            if (date == null)
            {
                return;
            }
            // A row is ticked by its Checked: a checkable row's, or its own (a bill on the to-do list).
            var tick = itemType.GetProperty("Checked", typeof(bool));
            var ticked = list.Cast<object>().Where(r => r is IUICheckable row ? row.Checked : (bool?)tick?.GetValue(r) == true).ToArray();
            var rows = Array.CreateInstance(itemType, ticked.Length);
            ticked.CopyTo(rows, 0);
            method.Invoke(Controller, method.GetParameters().Select(p => p.ParameterType == typeof(DateTime) ? date.Value : p.ParameterType.IsArray || p.ParameterType.IsGenericType ? rows : SelectedItem).ToArray());
            Controller.GetType().GetMethod("ResetData", new[] { typeof(bool) })?.Invoke(Controller, new object[] { true });
            RefreshData();
        }

        /// <summary>The record fields whose change the view hands, with the value entered, to the controller: the amount received is applied to the customer's oldest invoices.</summary>
        private static readonly Dictionary<string, string> FieldActions = new Dictionary<string, string>
        {
            { "AmountReceived", "AutoApplyPaymentsOnInvoice" },
        };

        /// <summary>What the screen's own view did beside its buttons: hand field changes to the controller, answer the result the controller closes with, ask a delete's warnings.</summary>
        private void JoinControllerHooks()
        {
            foreach (var action in FieldActions)
            {
                var field = DataRecord?.GetType().GetProperty(action.Key);
                var method = Controller.GetType().GetMethod(action.Value, new[] { typeof(decimal) });
                if (field != null && method != null)
                {
                    DataRecord.PropertyChanged += (sender, e) => { if (e.PropertyName == action.Key) Perform(() => { method.Invoke(Controller, new[] { field.GetValue(DataRecord) }); RefreshData(); }); };
                }
            }
            AnswerWhatTheControllerCloses();
            // A delete that raises warnings (an item used in transactions) asks them: Yes deletes, No keeps the record (Perform shows no error for it).
            var deleteWarnings = Controller.GetType().GetEvent("OnDeleteWarningsNotification");
            DeleteWarningDelegate ask = args => args.Proceed = _alert.Show(MessageBoxAlertType.Question, string.Join(Environment.NewLine, args.Warnings.Select(w => w.Message)), Text, MessageBoxAlertButtons.YesNo) == DialogResult.Yes;
            deleteWarnings?.AddEventHandler(Controller, ask);
            FormClosed += (sender, e) => deleteWarnings?.RemoveEventHandler(Controller, ask);
        }

        /// <summary>
        /// A dialog whose controller closes it with the result of its work (the bank feed import's
        /// progress) starts that work, its one action, as it opens, and answers that result.
        /// </summary>
        private void AnswerWhatTheControllerCloses()
        {
            var close = Controller.GetType().GetProperty("CloseForm", typeof(Action<object>));
            if (close != null)
            {
                close.SetValue(Controller, (Action<object>)(result => { Answer(result); Close(); }));
                var work = Controller.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).First(m => !m.IsSpecialName && m.ReturnType == typeof(void) && m.GetParameters().Length == 0);
                Shown += (sender, e) => Perform(() => { if (Modal) work.Invoke(Controller, null); });
            }
        }

        /// <summary>The date an action takes, asked on the transaction date screen (today unless changed); none when it is closed.</summary>
        private DateTime? AskDate()
        {
            return (Controller.Context.Presenter.ShowUIViewDialog(UIViewType.TransactionDate, new EntityInfo(EditMode.New)) as UITransactionDate)?.TransactionDate;
        }
    }
}
