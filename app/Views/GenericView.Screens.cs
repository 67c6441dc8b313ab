using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// Screens of the Screens menu and what they offer: id fields named for another record than the one they choose, and the steps
    /// a screen's code takes for itself (as it opens, when a field changes) run then rather than from a button.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The record an id field chooses where its name does not name it: the activity log's provider card, Find Transactions' employee, invoice and bill.</summary>
        private static readonly Dictionary<string, Type> IdRecords = new Dictionary<string, Type>
        {
            { "ProviderCardId", typeof(API.Entities.ICard) }, { "EmployeeID", typeof(API.Entities.ICard) }, { "InvoiceID", typeof(API.Entities.ISaleEvent) }, { "BillID", typeof(API.Entities.IPurchaseEvent) },
        };

        /// <summary>The records an id field (or a field by its name) chooses that no lookup lists, from their service, each shown as the sale or purchase it is (by its number): Find Transactions' employee and a sale's Sales Person (the employees' cards), sale order and purchase order.</summary>
        private static readonly Dictionary<string, Func<IUIContext, IEnumerable<IUIObject>>> IdLists = new Dictionary<string, Func<IUIContext, IEnumerable<IUIObject>>>
        {
            { "EmployeeID", c => c.CreateService<Presentation.API.IPresentationLookupService>().GetAllEmployeeLookups().Select(e => new UI.Model.Facades.Cards.UICardLookup(e)) },
            { "SalesPerson", c => IdLists["EmployeeID"](c) },
            { "SaleOrderID", c => c.CreateService<API.Services.Accounting.ISaleOrderService>().GetAllItems().Select(o => new UI.Model.Facades.Base.UIObject<API.Entities.ISaleBase>(o)) },
            { "PurchaseOrderID", c => c.CreateService<API.Services.OrderQuote.IPurchaseOrderService>().GetAllItems().Select(o => new UI.Model.Facades.Base.UIObject<API.Entities.IPurchaseBase>(o)) },
        };

        /// <summary>The lists of sales and purchases made before the company's conversion date (the setup's customer and supplier balances, the setup assistant's historical sales), whose rows open, and New makes, a historical sale or purchase.</summary>
        private static readonly Dictionary<Type, UIViewType> HistoricalLists = new Dictionary<Type, UIViewType>
        {
            { typeof(UI.Controllers.Setup.CustomerBalancesController), UIViewType.HistoricalSale }, { typeof(UI.Controllers.EasySetupAssistants.ESASalesHistoricalSalesController), UIViewType.HistoricalSale },
            { typeof(UI.Controllers.Setup.SupplierBalancesController), UIViewType.HistoricalPurchase },
        };

        /// <summary>The rows of those lists that are no historical sale or purchase: the open orders src lists with them, each opened on its order screen as a recorded transaction is.</summary>
        private static readonly object[] HistoricalListOrders = { Presentation.API.PresentationEntities.SaleRegisterType.Order, Presentation.API.PresentationEntities.PurchaseRegisterType.Order };

        /// <summary>
        /// The steps a screen's code takes when a field of its record changes, as its view ran them: the pay period's timesheets listed anew for its dates,
        /// a historical sale's or purchase's terms and a sale's or purchase's tax codes and memo taken from the card chosen, a receipt's account from its customer;
        /// a payment's next number for the account chosen (numbered per account; a refund's not forced, so only another account renumbers it), its statement text for the electronic payments account, its memo from the card.
        /// </summary>
        private static readonly (Type Screen, string[] Fields, string Step)[] FieldSteps =
        {
            (typeof(UI.Controllers.Payroll.ProcessPayroll.ARLive.SelectPayPeriodController), new[] { "PayPeriodStart", "PayPeriodEnd" }, "ReloadPayrollTimesheetSummaries"),
            (typeof(UI.Controllers.SalesAndPurchases.HistoricalSaleController), new[] { "Card" }, "SetCardDefaults"),
            (typeof(UI.Controllers.SalesAndPurchases.HistoricalPurchaseController), new[] { "Card" }, "SetCardDefaults"),
            (typeof(UI.Controllers.Purchases.IPurchasesControllerBase), new[] { "Card" }, "SetDefaultValuesForCard"),
            (typeof(UI.Controllers.Sales.ISalesControllerBase), new[] { "Card" }, "SetDefaultValuesForCard"),
            (typeof(UI.Controllers.Banking.ReceiveMoneyController), new[] { "Card" }, "SetDefaultAccountOnCardChanged"),
            (typeof(UI.Controllers.Purchases.PayBillController), new[] { "Account" }, "AccountChanged"),
            (typeof(UI.Controllers.Purchases.PayBillController), new[] { "Account" }, "SetNewEventId"),
            (typeof(UI.Controllers.Purchases.PayBillController), new[] { "Account" }, "SetStatementText"),
            (typeof(UI.Controllers.Payroll.PayLiabilitiesController), new[] { "Account" }, "AccountChanged"),
            (typeof(UI.Controllers.Payroll.PayLiabilitiesController), new[] { "Account" }, "SetStatementText"),
            (typeof(UI.Controllers.Banking.SpendMoneyController), new[] { "Account" }, "SetNewEventId"),
            (typeof(UI.Controllers.Sales.PayRefundController), new[] { "Account" }, "SetNewEventId"),
            (typeof(UI.Controllers.Banking.SpendMoneyController), new[] { "Card" }, "UpdateStatementText"),
            (typeof(UI.Controllers.Purchases.PayBillController), new[] { "Card" }, "UpdateMemo"),
            (typeof(UI.Controllers.Banking.SpendMoneyController), new[] { "Card" }, "UpdateMemo"),
            (typeof(UI.Controllers.Banking.ReceiveMoneyController), new[] { "Card" }, "UpdateMemo"),
            (typeof(UI.Controllers.Sales.ReceivePaymentController), new[] { "Card" }, "UpdateMemo"),
        };

        /// <summary>The steps a screen's code takes in place of writing a value chosen to its record, given it and true: a purchase's layout, its lines and freight line made anew for it.</summary>
        private static readonly (Type Screen, string Field, string Step)[] ChoiceSteps =
        {
            (typeof(UI.Controllers.Purchases.IPurchasesControllerBase), "EnterPurchasesLayoutType", "SetLayoutType"),
        };

        /// <summary>Texts a screen's controller reads from its record and sets on it, a field each: a card's identifiers (a letter each, set as the letters typed and shown as the card keeps them).</summary>
        private static readonly (Type Screen, string Text, string Read, string Write)[] RecordTexts =
        {
            (typeof(UI.Controllers.Cards.CardDetailController), "Identifiers", "GetIdentifierStringByCard", "SetIdentiferStringForCard"),
        };

        /// <summary>A property of the record that a text of RecordTexts shows (a card's identifiers) is shown by that text's field alone.</summary>
        private bool IsRecordText(object record, PropertyInfo property)
        {
            return record == DataRecord && RecordTexts.Any(t => t.Screen.IsInstanceOfType(Controller) && t.Text == property.Name);
        }

        /// <summary>
        /// Screens recorded by their controller's own save, and the record a controller keeps beside its own, shown in its place: the custom lists', custom fields' and
        /// price levels' names (SaveAll), a report batch of the reports ticked (InsertItem, UpdateItem).
        /// </summary>
        private static readonly Dictionary<Type, (string Record, Func<GenericView, bool> Save)> OwnRecords = new Dictionary<Type, (string, Func<GenericView, bool>)>
        {
            { typeof(UI.Controllers.CustomLists.CustomListsFieldsandNamesController), ("FlatDataRecord", v => ((UI.Controllers.CustomLists.CustomListsFieldsandNamesController)v.Controller).SaveAll()) },
            { typeof(UI.Controllers.Reporting.ReportBatchesController), (null, v => v.SaveReportBatch()) },
        };

        /// <summary>Screens that edit in place the record their opener hands them (its first parameter), as the advanced filters edit their print screen's filter: a sale's or purchase's credit terms.</summary>
        private static readonly UIViewType[] HandedRecords = { UIViewType.CreditTerms };

        /// <summary>A record kept beside the controller's own (OwnRecords) is checked before its save as SaveChanges checks the controller's record: its errors (a name too long) are told and stop it.</summary>
        private bool PassesOwnChecks(string record)
        {
            var errors = record == null ? new List<IUIValidationResult>() : DataRecord.ValidationResults().Where(r => r.Severity == API.Core.Validation.Severity.Error).ToList();
            if (errors.Count > 0)
            {
                _alert.Show(UI.Utilities.MessageBoxAlertType.Error, string.Join(Environment.NewLine, errors.Select(r => r.Message)), Text);
            }
            return errors.Count == 0;
        }

        /// <summary>The steps a screen's save takes once its record is saved: the payroll assistant's linked accounts (all six chosen), the accountant's period and linked accountant kept.</summary>
        private static readonly Dictionary<Type, Action<IController>> SaveSteps = new Dictionary<Type, Action<IController>>
        {
            { typeof(UI.Controllers.EasySetupAssistants.ESAPayrollsController), c => { var payroll = (UI.Controllers.EasySetupAssistants.ESAPayrollsController)c; if (payroll.HasLinkAccountSetup()) payroll.SaveLinkAccount(); } },
            { typeof(UI.Controllers.SendToAccountant.SendToAccountantController), c => ((UI.Controllers.SendToAccountant.SendToAccountantController)c).SaveSessionSetting() },
        };

        /// <summary>Screens whose controller keeps changes of its own, not in a record, told of and saved by its own methods (the save its button runs): the budgets' figures typed.</summary>
        private static readonly Dictionary<Type, (Func<IController, bool> Changed, Action<IController> Save)> OwnChanges = new Dictionary<Type, (Func<IController, bool>, Action<IController>)>
        {
            { typeof(UI.Controllers.Budgets.AccountBudgetController), (c => ((UI.Controllers.Budgets.AccountBudgetController)c).IsGridDirty(), c => ((UI.Controllers.Budgets.AccountBudgetController)c).SaveBudget()) },
        };

        /// <summary>The changes a screen keeps of its own: its panel's (a user or role not saved), or its controller's (OwnChanges); null for none.</summary>
        private (Func<bool> Changed, Func<bool> Save, Action Drop)? OwnChangesKept()
        {
            var panel = Descendants(this).OfType<IKeepsChanges>().FirstOrDefault();
            if (panel != null)
            {
                return (() => panel.IsChanged, panel.SaveChanges, panel.DropChanges);
            }
            return OwnChanges.TryGetValue(Controller.GetType(), out var own) ? (() => own.Changed(Controller), () => { own.Save(Controller); return true; }, () => { }) : ((Func<bool>, Func<bool>, Action)?)null;
        }

        /// <summary>The search a list opens on its filter (a property of that name on both): the card list's Advanced Search, given the list's settings and, once searched, giving back its own.</summary>
        private static readonly Dictionary<Type, (UIViewType View, string Filter)> Searches = new Dictionary<Type, (UIViewType, string)>
        {
            { typeof(UI.Controllers.Cards.CardListController), (UIViewType.CardAdvanceSearch, "CardAdvanceFilterSettings") },
        };

        /// <summary>The steps a screen's code takes when one of its own values changes: the import's statement cleared once another file is chosen.</summary>
        private static readonly (Type Screen, string Value, Action<IController> Step)[] ValueSteps =
        {
            (typeof(UI.Controllers.MPS.ImportAssist.ImportAssistFileSelectController), "SelectedPaymentFilePath", c => { var select = (UI.Controllers.MPS.ImportAssist.ImportAssistFileSelectController)c; if (select.InvoicePaymentStatement != null) select.ClearCount(); }),
        };

        /// <summary>The rows a field is chosen from: the records its service lists (IdLists), a custom list's values, else its lookup's rows; null for a field chosen from none.</summary>
        private IEnumerable ChoicesFor(PropertyInfo property)
        {
            return IdLists.TryGetValue(property.Name, out var list) ? list(Controller.Context) : CustomListValues(property) ?? (LookupRowType(property) is Type rowType ? (IEnumerable)LookupFor(rowType, property)?.DataList : null);
        }

        /// <summary>
        /// A custom list value (CustomListValue1 to 3, CustomerCustomListValue1, ...) is chosen from the values of the list of its number, as the values' lookup offers them
        /// (by the list's kind and number): of the kind its name begins with (the card advanced search's), else of the custom lists src injects on the record (an item's, a card's).
        /// </summary>
        private IEnumerable CustomListValues(PropertyInfo property)
        {
            if (property.PropertyType != typeof(UI.Model.Facades.CustomLists.UICustomListValue))
            {
                return null;
            }
            var named = Enum.GetNames(typeof(API.Entities.CustomListType)).FirstOrDefault(property.Name.StartsWith);
            var kind = named != null ? (API.Entities.CustomListType?)Enum.Parse(typeof(API.Entities.CustomListType), named) : (DataRecord?.GetType().GetProperty("CustomLists")?.GetValue(DataRecord) as IEnumerable<UI.Model.Facades.CustomLists.UICustomList>)?.FirstOrDefault()?.Type;
            return kind == null ? null : Controller.Context.CreateService<Presentation.API.IPresentationLookupService>().GetCustomListValueLookupsByTypeIndex(kind.Value, property.Name.FirstOrDefault(char.IsDigit) - '1')
                .Select(v => new UI.Model.Facades.Base.UIObject<Presentation.API.PresentationEntities.ICustomListValueLookup>(v)).ToList();
        }

        /// <summary>An own record of several lists of names (OwnRecords) shows the list chosen (the first as it opens) in its lines, its names changed in place (a list's rows are its fixed slots).</summary>
        private void AddListsChoice()
        {
            if (!OwnRecords.TryGetValue(Controller.GetType(), out var own) || own.Record == null)
            {
                return;
            }
            var lists = DataRecord.GetType().GetProperties().Where(p => typeof(IList).IsAssignableFrom(p.PropertyType) && p.DeclaringType == DataRecord.GetType()).ToList();
            foreach (var names in lists.Select(p => p.GetValue(DataRecord)))
            {
                names.GetType().GetProperty("AllowNew").SetValue(names, false);
                names.GetType().GetProperty("AllowRemove").SetValue(names, false);
            }
            var choice = new System.Windows.Forms.ComboBox { DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList, Width = 300 };
            choice.Items.AddRange(lists.Select(p => (object)SplitWords(p.Name)).ToArray());
            choice.SelectedIndex = 0;
            choice.SelectedIndexChanged += (sender, e) => Perform(() => _grid.DataSource = lists[choice.SelectedIndex].GetValue(DataRecord));
            var row = new System.Windows.Forms.FlowLayoutPanel { Dock = System.Windows.Forms.DockStyle.Top, AutoSize = true };
            row.Controls.AddRange(new System.Windows.Forms.Control[] { new System.Windows.Forms.Label { Text = "Names", AutoSize = true }, choice });
            Controls.Add(row);
        }

        /// <summary>
        /// The screen's own joins: its texts read from and set on its record (RecordTexts); a list's search (Searches) and the search's Search; its step run each time one of its fields (or its own values) changes; a receipt's Payment Details (Receive Money's, Receive Payment's), opened on the
        /// receipt's payment details with the action its controller gives (GetPaymentDetailsActionParameter: a recurring template's), which it edits in place.
        /// </summary>
        private void AddScreenJoins(FlowLayoutPanel buttons)
        {
            var details = (DataRecord as UI.Model.Facades.Events.UICashReceiptEvent)?.PaymentDetails ?? (DataRecord as UI.Model.Facades.Events.UIReceivePaymentEvent)?.PaymentDetails;
            if (details != null)
            {
                var action = Controller.GetType().GetMethod("GetPaymentDetailsActionParameter", Type.EmptyTypes)?.Invoke(Controller, null) ?? UI.API.Enums.PaymentDetailsActionParameter.None;
                AddButton(buttons, "Payment Details", () => Perform(() =>
                {
                    Controller.Context.Presenter.ShowUIView(UIViewType.PaymentDetails, new EntityInfo(null, null, IsReadOnly ? EditMode.View : EditMode.Edit, details, action));
                    // The receipt shows the method and notes they were given once they close.
                    var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == UIViewType.PaymentDetails);
                    if (view != null)
                    {
                        view.FormClosed += (sender, e) => RefreshData();
                    }
                }));
            }
            foreach (var text in RecordTexts.Where(t => t.Screen.IsInstanceOfType(Controller) && DataRecord != null))
            {
                var field = new System.Windows.Forms.TextBox { Width = 300, Enabled = !IsReadOnly, Text = (string)Controller.GetType().GetMethod(text.Read).Invoke(Controller, new object[] { DataRecord }) };
                var write = Controller.GetType().GetMethod(text.Write);
                field.TextChanged += (sender, e) => Perform(() => write.Invoke(Controller, new object[] { DataRecord, field.Text }));
                field.Validated += (sender, e) => Perform(() => field.Text = (string)write.Invoke(Controller, new object[] { DataRecord, field.Text }));
                var row = new System.Windows.Forms.FlowLayoutPanel { Dock = System.Windows.Forms.DockStyle.Top, AutoSize = true };
                row.Controls.AddRange(new System.Windows.Forms.Control[] { new System.Windows.Forms.Label { Text = text.Text, AutoSize = true }, field });
                Controls.Add(row);
            }
            if (Searches.TryGetValue(Controller.GetType(), out var search) && _grid != null)
            {
                var filter = Controller.GetType().GetProperty(search.Filter);
                AddButton(buttons, "Advanced Search", () => Perform(() =>
                {
                    GenericView view = null;
                    view = ShowAndTakeBack(search.View, new EntityInfo(null, null, EditMode.None, filter.GetValue(Controller)), () => { if (view.DialogResult == DialogResult.OK) filter.SetValue(Controller, view.Controller.GetType().GetProperty(search.Filter).GetValue(view.Controller)); });
                }));
            }
            if (Searches.Values.Any(s => s.View == ViewType))
            {
                AddButton(buttons, "Search", () => { Answer(null); Close(); });
            }
            foreach (var step in ValueSteps.Where(s => s.Screen.IsInstanceOfType(Controller) && _propertyGrid != null))
            {
                _propertyGrid.PropertyValueChanged += (sender, e) => { if (e.ChangedItem.PropertyDescriptor?.Name == step.Value) Perform(() => step.Step(Controller)); };
            }
            foreach (var step in FieldSteps.Where(s => s.Screen.IsInstanceOfType(Controller) && DataRecord is INotifyPropertyChanged))
            {
                var method = Controller.GetType().GetMethod(step.Step, Type.EmptyTypes) ?? Controller.GetType().GetMethod(step.Step, new[] { DataRecord.GetType() }) ?? Controller.GetType().GetMethod(step.Step, new[] { DataRecord.GetType(), typeof(bool) });
                ((INotifyPropertyChanged)DataRecord).PropertyChanged += (sender, e) => { if (step.Fields.Contains(e.PropertyName)) Perform(() => { method.Invoke(Controller, new object[] { DataRecord, false }.Take(method.GetParameters().Length).ToArray()); RefreshData(); }); };
            }
        }
    }
}
