using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// What the ledger and banking screens' own views did: a linked accounts screen shows the settings it
    /// records, each account chosen from the accounts; an electronic payment is made of the waiting payments ticked.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The rows a list screen's own view listed, once loaded, in place of its whole list, and the figure it showed over them: the setup assistant's accounts that take opening balances, and what they are out of balance by.</summary>
        private static readonly Dictionary<Type, (string List, string Figure)> ShownLists = new Dictionary<Type, (string, string)>
        {
            { typeof(UI.Controllers.EasySetupAssistants.ESAAccountsController), ("OpeningList", "OpeningBalanceDiff") },
        };

        /// <summary>List screens of the rows of one record chosen on them: a job's budgets (opened on the job screen's job) and its opening balances.</summary>
        private static readonly UIViewType[] ListsOfChosenRecord = { UIViewType.JobBudgets, UIViewType.JobBalances };

        /// <summary>
        /// The record whose rows the list shows (the controller's own facade, such as its current job), chosen from its lookup's rows; the list shows that record's rows,
        /// first those of the record the screen was opened with (the controller's Get…Parameter).
        /// </summary>
        private void AddRecordChoice(FlowLayoutPanel panel)
        {
            foreach (var property in ListsOfChosenRecord.Contains(ViewType) ? ControllerProperties().Where(p => typeof(IUIObject).IsAssignableFrom(p.PropertyType) && LookupFor(p.PropertyType) != null) : Enumerable.Empty<PropertyInfo>())
            {
                var handed = Controller.GetType().GetMethods().FirstOrDefault(m => m.Name.StartsWith("Get") && m.Name.EndsWith("Parameter") && m.ReturnType == property.PropertyType && m.GetParameters().Length == 0)?.Invoke(Controller, null);
                if (handed != null)
                {
                    property.SetValue(Controller, handed);
                    ShowList();
                }
                var choice = CreateChoice(Controller, property, LookupFor(property.PropertyType));
                ((ComboBox)choice).SelectedIndexChanged += (sender, e) => Perform(ShowList);
                panel.Controls.Add(new Label { Text = SplitWords(property.Name), AutoSize = true, Anchor = AnchorStyles.Left });
                panel.Controls.Add(choice);
            }
        }

        /// <summary>
        /// A job recorded opens its budgets (Budgets). BAS Link prepares the activity statement of the GST settings recorded, on the form chosen where they leave a choice
        /// (BAS Link Form Selection: what the forms are for, and a button for each form, which answers it).
        /// </summary>
        private void AddLedgerButtons(FlowLayoutPanel buttons)
        {
            if (Controller is UI.Controllers.Jobs.JobController && Controller.EntInfo?.Mode == EditMode.Edit && Controller.EntInfo.Id != null)
            {
                AddButton(buttons, "Budgets", () => Perform(() => Controller.Context.Presenter.ShowUIView(UIViewType.JobBudgets, new EntityInfo(null, null, EditMode.None, Controller.EntInfo.Id))));
            }
            if (Controller is UI.Controllers.Accounts.BASLinkController link)
            {
                AddButton(buttons, "Process BAS Link", () => Perform(() =>
                {
                    var options = link.GetOptions();
                    var forms = link.GetFormSelectionChoices(options);
                    var form = forms.Length == 0 ? 0 : Controller.Context.Presenter.ShowUIViewDialog(UIViewType.BASLinkFormSelection, new EntityInfo(null, null, EditMode.None, forms)) as int?;
                    if (form != null)
                    {
                        link.ProcessBASLink(options, form.Value);
                    }
                }));
            }
            if (Controller is UI.Controllers.Accounts.BASLinkFormSelectionController selection && Controller.EntInfo?.Parameters?.FirstOrDefault() is int[] choices)
            {
                Controls.Remove(_propertyGrid);
                Controls.Add(new Label { Text = selection.GetChoicesExplanation(choices), Dock = DockStyle.Top, AutoSize = true });
                foreach (var choice in selection.GetChoicesDescription(choices))
                {
                    AddButton(buttons, choice.Value, () => { Answer(choice.Key); Close(); });
                }
            }
        }

        /// <summary>
        /// The figure over a shown list, or else the total the controller works out of its list (a money figure of its own named …Total, such as the tax
        /// information's tax total), worked out anew as its rows change.
        /// </summary>
        private void AddListFigure(DataGridView grid)
        {
            var name = ShownLists.TryGetValue(Controller.GetType(), out var shown) ? shown.Figure
                : Controller.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(p => p.PropertyType == typeof(decimal) && p.Name.EndsWith("Total") && p.GetIndexParameters().Length == 0)?.Name;
            if (name != null)
            {
                var figure = new Label { Dock = DockStyle.Top, AutoSize = true };
                Action show = () => figure.Text = SplitWords(name) + ": " + ReadProperty(name);
                grid.DataSourceChanged += (sender, e) => Perform(show);
                grid.CellValueChanged += (sender, e) => Perform(show);
                Controls.Add(figure);
                if (shown.Figure == null)
                {
                    // A total is of the list shown as it opens; a shown list's figure waits for its list to load.
                    Perform(show);
                }
            }
        }

        /// <summary>
        /// The settings rows a screen shows: a linked accounts screen of the setup shows those its controller
        /// records (SaveChangesFilterObjectsToSave), other settings screens all (or, once loaded, the rows their view listed);
        /// an account is chosen in place of its id.
        /// </summary>
        private DataGridView CreateSettingsGrid(IList list)
        {
            var own = Controller.GetType().Namespace == typeof(UI.Controllers.Setup.LinkedAccountsController).Namespace
                ? Controller.GetType().GetMethod("SaveChangesFilterObjectsToSave", BindingFlags.NonPublic | BindingFlags.Instance) : null;
            var rowType = ListBindingHelper.GetListItemType(list);
            var rows = own == null ? list : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rowType));
            foreach (var row in own == null ? Enumerable.Empty<object>() : (IEnumerable<object>)own.Invoke(Controller, new object[] { list.Cast<IUIObject>().ToList() }))
            {
                rows.Add(row);
            }
            var grid = CreateGrid(rows);
            TypeInPlace(grid);
            AddChoiceColumns(grid, rowType);
            return grid;
        }

        /// <summary>
        /// A controller that checks its record before it is recorded (ProcessValidationWarnings: the electronic payment's ticked payments,
        /// its account's bank file details and its dates) is asked first: an error is shown and refuses the record, warnings are asked.
        /// </summary>
        private bool PassesChecks()
        {
            var checks = (Controller.GetType().GetMethod("ProcessValidationWarnings", Type.EmptyTypes)?.Invoke(Controller, null) as IEnumerable<API.Core.Validation.IValidationResult>)?.ToList();
            if (checks == null || checks.Count == 0)
            {
                return true;
            }
            var errors = checks.Where(c => c.Severity == API.Core.Validation.Severity.Error).ToList();
            if (errors.Count > 0)
            {
                _alert.Show(MessageBoxAlertType.Error, string.Join(Environment.NewLine, errors.Select(c => c.Message)), Text);
                return false;
            }
            return _alert.Show(MessageBoxAlertType.Question, string.Join(Environment.NewLine, checks.Select(c => c.Message)), Text, MessageBoxAlertButtons.YesNo) == DialogResult.Yes;
        }

        /// <summary>A screen shown by its controller's values chooses each lookup value of the controller (the bank feed import's account) from the lookup's rows, as a record's lookup field does.</summary>
        private void AddLookupChoices()
        {
            var fields = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            foreach (var property in ControllerProperties().Where(p => LookupRowType(p) is Type rowType && LookupFor(rowType) != null))
            {
                fields.Controls.Add(new Label { Text = SplitWords(property.Name), AutoSize = true, Anchor = AnchorStyles.Left });
                fields.Controls.Add(CreateChoice(Controller, property, ChoicesFor(property)));
            }
            if (fields.Controls.Count > 0)
            {
                Controls.Add(fields);
            }
        }

        /// <summary>A bank feed rule's conditions, one row for each field and kind of match the rule screen makes, show the field and kind by name; they are no values to type.</summary>
        private static void NameRuleConditions(DataGridView grid)
        {
            var kinds = new Dictionary<string, Type> { { "CriteriaField", typeof(API.BankFeeds.BankFeedRuleCriteriaField) }, { "CriteriaMatch", typeof(API.BankFeeds.BankFeedRuleCriteriaMatch) } };
            grid.CellFormatting += (sender, e) =>
            {
                if (e.Value is int value && kinds.TryGetValue(grid.Columns[e.ColumnIndex].DataPropertyName, out var kind))
                {
                    e.Value = SplitWords(Enum.GetName(kind, value));
                    e.FormattingApplied = true;
                }
            };
            grid.DataBindingComplete += (sender, e) =>
            {
                foreach (var column in grid.Columns.Cast<DataGridViewColumn>().Where(c => kinds.ContainsKey(c.DataPropertyName)))
                {
                    column.ReadOnly = true;
                }
            };
        }

        /// <summary>
        /// The payments waiting in the electronic clearing account, listed under the electronic payment (in place of its lines and their buttons)
        /// to be ticked: a row ticked becomes a line of the payment as the controller makes it, a row unticked leaves it; the bank file is
        /// written, once the payment is recorded, to the file named in the Bank File field.
        /// </summary>
        private DataGridView ShowElectronicPayments(UI.Controllers.Banking.PrepareElectronicPaymentsController payments, UI.Model.Facades.Events.UICashPaymentEvent payment)
        {
            payments.ViewController.UseWorker = false;
            if (payments.EntInfo?.Parameters?.Length > 1)
            {
                // Opened on a date (a pay run's pay date), the payment is dated then, and lists what is waiting up to it.
                payment.DateOccurred = payments.InitialSelectedDate;
            }
            payments.ViewController.RefreshDataView();
            var rows = payments.ViewController.DataView;
            // Another date lists what is waiting up to it; a row ticked before is listed anew, unticked, and its line taken off.
            payment.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(payment.DateOccurred))
                {
                    Perform(() =>
                    {
                        payment.Lines.Clear();
                        payment.PaidAmount = 0;
                        payments.ViewController.RefreshDataView();
                    });
                }
            };
            rows.ListChanged += (sender, e) =>
            {
                if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemChanged && e.PropertyDescriptor?.Name == nameof(UIPrepareElectronicPaymentSummary.RemittanceCheckState) && rows[e.NewIndex] is UIPrepareElectronicPaymentSummary row && row.RemittanceCheckState == (row.LinkedLine == null))
                {
                    Perform(() =>
                    {
                        if (row.RemittanceCheckState)
                        {
                            row.LinkedLine = payments.GetNewElectronicPaymentLine(row);
                            payment.Lines.Add(row.LinkedLine);
                        }
                        else
                        {
                            payment.Lines.Remove(row.LinkedLine);
                            row.LinkedLine = null;
                        }
                        payment.PaidAmount = rows.Cast<UIPrepareElectronicPaymentSummary>().Where(r => r.RemittanceCheckState).Sum(r => r.Amount);
                        RefreshData();
                    });
                }
            };
            Controls.Remove(_grid);
            Controls.Remove(Controls.OfType<FlowLayoutPanel>().FirstOrDefault(p => p.Controls.OfType<Button>().Any(b => b.Text == "Add Line")));
            var bankFile = new TextBox { Width = 400 };
            bankFile.TextChanged += (sender, e) => payments.BankFilePath = bankFile.Text.Length == 0 ? null : bankFile.Text;
            var fields = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            fields.Controls.Add(new Label { Text = "Bank File", AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(bankFile);
            Controls.Add(fields);
            var grid = CreateGrid(rows);
            grid.Dock = DockStyle.Bottom;
            grid.CurrentCellDirtyStateChanged += (sender, e) => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            return grid;
        }
    }
}
