using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// What the payroll screens' own views did to reach their parts: an employee's card opens its
    /// payroll details and onboarding; the payroll details add a line of the category chosen; a
    /// payroll category opens the employees linked to it, a deduction its exemptions; the payroll details
    /// open the employee's termination details.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The screens an employee's card opens on the employee: its payroll details (new ones, the employee's, when it has none) and its onboarding.</summary>
        private static readonly (string Text, UIViewType View)[] EmployeeScreens = { ("Payroll Details", UIViewType.EmployeePayrollDetails), ("Onboarding", UIViewType.EmployeeFlareOnboarding) };

        /// <summary>The screens a record's part opens on, handed the part and giving it back as they close: the employees linked to a payroll category, a deduction's exemptions.</summary>
        private static readonly (string Text, UIViewType View, string Part)[] PartScreens = { ("Linked Employees", UIViewType.LinkedEmployees, "AddLinkedEmployees"), ("Exemptions", UIViewType.ExpenseExemptions, "ExemptList") };

        /// <summary>The controller's way (GetNew…PayrollDetailLine) to the standard pay line of each kind of payroll category.</summary>
        private static readonly Dictionary<PayrollCategoryType, string> NewPayLines = new Dictionary<PayrollCategoryType, string>
        {
            { PayrollCategoryType.Wages, "GetNewSalaryWagesPayrollDetailLine" },
            { PayrollCategoryType.Tax, "GetNewTaxesPayrollDetailLine" },
            { PayrollCategoryType.Deduction, "GetNewDeductionPayrollDetailLine" },
            { PayrollCategoryType.Expense, "GetNewExpensePayrollDetailLine" },
            { PayrollCategoryType.Entitlements, "GetNewEntitlementPayrollDetailLine" },
            { PayrollCategoryType.Superannuation, "GetNewSuperannuationExpensePayrollDetailLine" },
            { PayrollCategoryType.SuperannuationDeductionBeforeTax, "GetNewSuperannuationDeductionBeforeTaxPayrollDetailLine" },
            { PayrollCategoryType.SuperannuationDeductionAfterTax, "GetNewSuperannuationDeductionAfterTaxPayrollDetailLine" },
        };

        private void AddPayrollButtons(FlowLayoutPanel buttons)
        {
            if (Controller is UI.Controllers.Cards.CardDetailController && DataRecord is UICard card && card.Type == CardType.Employee && Controller.EntInfo?.Id != null)
            {
                foreach (var screen in EmployeeScreens)
                {
                    AddButton(buttons, screen.Text, () => Perform(() => ShowEmployeeScreen(screen.View, card.Id)));
                }
            }
            foreach (var screen in PartScreens.Where(s => DataRecord?.GetType().GetProperty(s.Part) != null))
            {
                AddButton(buttons, screen.Text, () => Perform(() => ShowPart(screen.View, screen.Part)));
            }
            if (Controller is UI.Controllers.Cards.EmployeePayroll.EmployeePayrollDetailsController details && DataRecord is UIEmployeePayrollDetails record && !IsReadOnly)
            {
                AddCategoryLine(details, record);
                AddButton(buttons, "Termination Details", () => Perform(() => ShowTerminationDetails(record)));
            }
            if (Controller is UI.Controllers.Payroll.PayLiabilitiesController liabilities && DataRecord is UI.Model.Facades.Payroll.UIPayLiabilityEvent payment)
            {
                ShowLiabilities(liabilities, payment);
            }
            if (Controller is UI.Controllers.Cards.EmployeePayroll.TerminationDetailsController && DataRecord != null && !IsReadOnly)
            {
                // The termination details only hold their record: OK keeps the changes, Close drops them.
                ConfirmOnClose = false;
                AddButton(buttons, "OK", () => { Answer(DataRecord); Close(); });
            }
        }

        /// <summary>
        /// The employee's termination details (stored, or new) open on their screen; closed by OK, they are stored and
        /// the payroll details link them, or link none when the employee is not terminated.
        /// </summary>
        private void ShowTerminationDetails(UIEmployeePayrollDetails record)
        {
            var payroll = (Data.EmployeePayrollDetails)record.BusinessObject;
            var service = Controller.Context.CreateService<API.Services.Core.IBusinessObjectService<ITerminationDetails>>(false);
            var handed = new UITerminationDetails(payroll.TerminationDetailsId is int id ? service.GetItemById(id) ?? service.GetNewItem() : service.GetNewItem());
            Controller.Context.Presenter.ShowUIView(UIViewType.TerminationDetails, new EntityInfo(null, null, EditMode.None, handed));
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == UIViewType.TerminationDetails);
            if (view != null)
            {
                view.FormClosed += (sender, e) => Perform(() =>
                {
                    if (view.DialogResult == DialogResult.OK)
                    {
                        payroll.TerminationDetailsId = handed.TerminationMethod == EmployeeTerminationMethod.NotTerminated ? (int?)null
                            : (handed.IsNew ? service.InsertItem(handed.BusinessObject) : service.UpdateItem(handed.BusinessObject)).Id;
                    }
                });
            }
        }

        /// <summary>
        /// The pay liabilities of the kind and dates chosen, filtered again (FilterLiabilityInformation) as the kind or
        /// dates change and listed to tick, with the total of those ticked.
        /// </summary>
        private void ShowLiabilities(UI.Controllers.Payroll.PayLiabilitiesController liabilities, UI.Model.Facades.Payroll.UIPayLiabilityEvent payment)
        {
            var total = new Label { Name = "CheckedLiabilityAmounts", AutoSize = true, Dock = DockStyle.Bottom };
            var grid = CreateGrid(new List<UI.Model.Facades.Payroll.UIPayLiabilityInformation>());
            grid.Dock = DockStyle.Bottom;
            Action showTotal = () => total.Text = "Total: " + liabilities.CheckedLiabilityAmounts.ToString("N2");
            Action filter = () => Perform(() =>
            {
                liabilities.FilterLiabilityInformation();
                grid.DataSource = liabilities.PayLiabilityInformation ?? new List<UI.Model.Facades.Payroll.UIPayLiabilityInformation>();
                showTotal();
            });
            if (payment.IsNew)
            {
                // A new payment's dates are those shown, as its screen sets them opening (no change of the user's): the dates last recorded, or the first of the month to today.
                var unchanged = !payment.IsDirty;
                liabilities.InitialiseFromDate();
                liabilities.InitialiseToDate();
                if (unchanged)
                {
                    payment.ResetIsDirty();
                }
            }
            payment.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(payment.FromDate) || e.PropertyName == nameof(payment.ToDate)) filter(); };
            foreach (var kind in Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<ComboBox>()).Where(c => c.DataSource is object[] kinds && kinds.FirstOrDefault() is PayLiabilityType))
            {
                kind.SelectedIndexChanged += (sender, e) => filter();
            }
            grid.CellValueChanged += (sender, e) => showTotal();
            Controls.Add(total);
            filter();
        }

        private void ShowEmployeeScreen(UIViewType viewType, int cardId)
        {
            var details = Controller.Context.CreateService<IIntEmployeePayrollDetailsService>(false).GetEmployeePayrollDetailsByEmployee(cardId);
            var entityInfo = viewType == UIViewType.EmployeeFlareOnboarding ? new EntityInfo(typeof(UICard), cardId, EditMode.Edit)
                : details == null ? new EntityInfo(EditMode.New) : new EntityInfo(null, details.Id, EditMode.Edit);
            Controller.Context.Presenter.ShowUIView(viewType, entityInfo);
            var opened = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == viewType);
            if (opened?.DataRecord is UIEmployeePayrollDetails created && created.IsNew)
            {
                created.EmployeeId = cardId;
            }
            // The details show the card's employee as the card's payroll tab set it (SetNewEmployee).
            if (opened?.Controller is UI.Controllers.Cards.EmployeePayroll.EmployeePayrollDetailsController screen)
            {
                screen.SetNewEmployee((UICard)DataRecord);
                opened.RefreshData();
            }
            // Opened on the card's employee, the screen is as it was opened: closed unchanged, it asks nothing.
            opened?.DataRecord?.ResetIsDirty();
        }

        /// <summary>
        /// The part opens on its screen; as that closes, the record takes it back: the exemptions ticked, or the
        /// employees ticked (UpdateSelectedEmployees) against those whose standard pay has the category now.
        /// </summary>
        private void ShowPart(UIViewType viewType, string part)
        {
            var property = DataRecord.GetType().GetProperty(part);
            var id = DataRecord.GetIdentity();
            var linked = id == null ? new List<int>() : Controller.Context.CreateService<IIntEmployeePayrollDetailsService>(false).GetAllItems().Where(d => d.StandardPay.Any(l => l.PayrollCategoryId == id)).Select(d => d.EmployeeId).ToList();
            var handed = part == "AddLinkedEmployees" ? new UILinkedEmployeeList { SelectedEmployeeIds = linked.AsReadOnly() } : property.GetValue(DataRecord);
            Controller.Context.Presenter.ShowUIView(viewType, new EntityInfo(null, null, EditMode.None, handed));
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == viewType);
            if (view == null)
            {
                return;
            }
            view.FormClosing += (sender, e) => Perform(() =>
            {
                if (view.Controller is UI.Controllers.Payroll.PayrollCategories.LinkedEmployeesController employees)
                {
                    employees.UpdateSelectedEmployees();
                    property.SetValue(DataRecord, employees.DataRecord.SelectedEmployeeIds.Except(linked).ToList());
                    DataRecord.GetType().GetProperty("RemoveLinkedEmployees").SetValue(DataRecord, linked.Except(employees.DataRecord.SelectedEmployeeIds).ToList());
                }
                else
                {
                    property.SetValue(DataRecord, view.Controller.GetType().GetProperty("DataRecord").GetValue(view.Controller));
                }
            });
        }

        /// <summary>A drop-down of the file's payroll categories (the controller's category lists) under the standard pay, and a button that adds a line of the category chosen.</summary>
        private void AddCategoryLine(UI.Controllers.Cards.EmployeePayroll.EmployeePayrollDetailsController details, UIEmployeePayrollDetails record)
        {
            details.RefreshPayrollCategoriesDataViews();
            var categories = details.GetType().GetProperties().Where(p => p.DeclaringType == details.GetType() && p.Name.EndsWith("ViewController") && p.PropertyType.GetProperty("DataView") != null)
                .SelectMany(p => ((IEnumerable)p.PropertyType.GetProperty("DataView").GetValue(p.GetValue(details))).Cast<IUIObject>())
                .Select(c => new KeyValuePair<string, IUIObject>((string)c.GetType().GetProperty("Description").GetValue(c), c)).ToList();
            // The lines show their category by its name in place of its id.
            var names = categories.GroupBy(c => (int)c.Value.GetType().GetProperty("Id").GetValue(c.Value)).ToDictionary(g => g.Key, g => g.First().Key);
            var named = new DataGridViewTextBoxColumn { Name = "PayrollCategoryName", HeaderText = "Payroll Category", ReadOnly = true };
            _grid.Columns.Insert(0, named);
            _grid.DataBindingComplete += (sender, e) =>
            {
                foreach (DataGridViewColumn own in _grid.Columns)
                {
                    own.Visible &= own.DataPropertyName != "PayrollCategoryId";
                }
                foreach (var row in _grid.Rows.Cast<DataGridViewRow>().Where(r => r.DataBoundItem != null))
                {
                    row.Cells[named.Index].Value = row.DataBoundItem.GetType().GetProperty("PayrollCategoryId")?.GetValue(row.DataBoundItem) is int id && names.TryGetValue(id, out var name) ? name : null;
                }
            };
            var choice = new ComboBox { Name = "PayrollCategory", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250, DisplayMember = "Key", ValueMember = "Value", DataSource = categories, BindingContext = new BindingContext() };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            panel.Controls.Add(choice);
            AddButton(panel, "Add Category Line", () => Perform(() =>
            {
                if (choice.SelectedValue is IUIObject category)
                {
                    var type = (PayrollCategoryType)category.GetType().GetProperty("Type").GetValue(category);
                    var id = (int)category.GetType().GetProperty("Id").GetValue(category);
                    var method = type == PayrollCategoryType.Wages && Controller.Context.CreateService<IIntWagesPayrollCategoryService>(false).GetItemById(id)?.WageType == WagePayrollCategoryType.Hourly ? "GetNewHourlyWagesPayrollDetailLine" : NewPayLines[type];
                    record.StandardPayList.Add((IUIObject)details.GetType().GetMethod(method).Invoke(details, new object[] { category }));
                    _grid.DataSource = MixedLines.Of(record.StandardPayList);
                }
            }));
            Controls.Add(panel);
        }

        /// <summary>Lines of several types (an employee's standard pay: wages, tax, super lines) in one grid: the columns are the model properties all their types have, each read from the line's own type.</summary>
        private sealed class MixedLines : List<object>, ITypedList
        {
            private MixedLines(IList lines) : base(lines.Cast<object>())
            {
            }

            /// <summary>The lines as they are when of one model type, else (a list of any model object) shown through their shared properties.</summary>
            public static IList Of(IList lines) => lines.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>) && i.GetGenericArguments()[0] == typeof(IUIObject)) ? new MixedLines(lines) : SharedRows.Of(lines);

            public string GetListName(PropertyDescriptor[] listAccessors) => "";

            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                var types = this.Select(l => l.GetType()).Distinct().ToList();
                return types.Count == 0 ? new PropertyDescriptorCollection(null) : new PropertyDescriptorCollection(types[0].GetProperties().Where(p => IsModelProperty(p) && p.GetIndexParameters().Length == 0 && types.All(t => t.GetProperties().Any(o => o.Name == p.Name && o.PropertyType == p.PropertyType)))
                    .Select(p => (PropertyDescriptor)new SharedProperty(p, types.All(t => t.GetProperties().First(o => o.Name == p.Name).GetSetMethod() != null))).ToArray());
            }
        }

        /// <summary>A property that lines of several types have, read and written on each line's own type.</summary>
        private sealed class SharedProperty : PropertyDescriptor
        {
            private readonly Type _type;
            private readonly bool _writable;

            public SharedProperty(PropertyInfo property, bool writable) : base(property.Name, null)
            {
                _type = property.PropertyType;
                _writable = writable;
            }

            public override Type ComponentType => typeof(object);

            public override bool IsReadOnly => !_writable;

            public override Type PropertyType => _type;

            public override object GetValue(object component) => Property(component).GetValue(component);

            public override void SetValue(object component, object value) => Property(component).SetValue(component, value);

            public override bool CanResetValue(object component) => false;

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component) => false;

            private PropertyInfo Property(object component) => component.GetType().GetProperties().First(p => p.Name == Name);
        }
    }
}
