using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.App.Views
{
    public partial class GenericView
    {
        /// <summary>List screens that list the rows of a record chosen above the list (a settable facade of the controller), listed anew on each choice: the activity slips of the employee or supplier chosen.</summary>
        private static readonly Dictionary<Type, string> ListRecordChoices = new Dictionary<Type, string>
        {
            { typeof(MultipleActivitySlipListController), nameof(MultipleActivitySlipListController.Card) },
        };

        /// <summary>A list screen's filter value chosen from the key and text pairs its controller offers: the layout of the sales an e-mail tab lists and sends.</summary>
        private static readonly Dictionary<Type, (string Filter, string Value, string Offered)> OfferedChoices = new Dictionary<Type, (string, string, string)>
        {
            { typeof(UI.Controllers.Sales.PrintInvoicesEmailController), ("PrintStatementsFilter", "SaleType", "GetSaleTypeList") },
        };

        /// <summary>
        /// The record a list is of, or a value of its filter, chosen above it; the activity slips entered as rows (Add Line, each
        /// activity, card, customer and job chosen in place) and recorded together through the
        /// controller's save, which checks them first and saves the changed ones.
        /// </summary>
        private void AddTimeBillingActions(FlowLayoutPanel buttons, IList list)
        {
            if (list != null && ListRecordChoices.TryGetValue(Controller.GetType(), out var name))
            {
                var property = Controller.GetType().GetProperty(name);
                var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
                panel.Controls.Add(new Label { Text = SplitWords(name), AutoSize = true, Anchor = AnchorStyles.Left });
                panel.Controls.Add(CreateChoice(Controller, property, LookupFor(property.PropertyType)));
                Controls.Add(panel);
            }
            if (list != null && OfferedChoices.TryGetValue(Controller.GetType(), out var offered))
            {
                var filter = Controller.GetType().GetProperty(offered.Filter).GetValue(Controller);
                var value = filter.GetType().GetProperty(offered.Value);
                var pairs = ((IEnumerable)Controller.GetType().GetMethod(offered.Offered, Type.EmptyTypes).Invoke(Controller, null)).Cast<object>().ToList();
                Func<object, string, object> part = (pair, name) => pair.GetType().GetProperty(name).GetValue(pair);
                var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
                choice.Items.AddRange(pairs.Select(p => part(p, "Value")).ToArray());
                choice.SelectedIndex = pairs.FindIndex(p => Equals(part(p, "Key"), value.GetValue(filter)));
                choice.SelectedIndexChanged += (sender, e) => Perform(() => value.SetValue(filter, part(pairs[choice.SelectedIndex], "Key")));
                var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
                panel.Controls.AddRange(new Control[] { new Label { Text = SplitWords(offered.Value), AutoSize = true, Anchor = AnchorStyles.Left }, choice });
                Controls.Add(panel);
            }
            if (Controller is MultipleActivitySlipListController slips && list != null && !IsReadOnly)
            {
                slips.PerformSave = rows => slips.SaveChanges(rows);
                slips.FocusCell = (column, row) => _grid.CurrentCell = _grid.Rows[row].Cells[column];
                AddChoiceColumns(_grid, typeof(UIActivitySlip));
                AddButton(buttons, "Add Line", () => Perform(() =>
                {
                    var rows = (System.ComponentModel.IBindingList)_grid.DataSource;
                    var index = rows.IndexOf(rows.AddNew());
                    _grid.CurrentCell = _grid.Rows[index].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                }));
                AddButton(buttons, "Record", () => Perform(() =>
                {
                    _grid.EndEdit();
                    var args = new ButtonClickedArgs(BaseFormButtons.Save);
                    if (slips.SaveChanges(args) && args.CloseForm)
                    {
                        ConfirmOnClose = false;
                        Close();
                    }
                }));
            }
        }
    }
}
