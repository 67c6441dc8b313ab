using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// List rows whose parts show as columns of their own (an item's quantity at each location), and record screens whose lines are made,
    /// as they are recorded, from the rows of another screen's list held under their fields (a move's lines from the quantities edited).
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The rows' list of parts, a column for each part named by its name, showing its value: an item's quantity at each location (in red where it may not go).</summary>
        private static readonly Dictionary<Type, (string Parts, string Name, string Value)> PartColumns = new Dictionary<Type, (string, string, string)>
        {
            { typeof(UI.Model.Facades.InventoryItems.Events.UIMoveItemSummary), ("LocationList", "LocationId", "LocationQuantity") },
        };

        /// <summary>The screen whose rows a record screen's lines are made from, typed in under its fields, and the controller's method that makes them: a move's from the items' quantities by location.</summary>
        private static readonly Dictionary<Type, (UIViewType Rows, string MakeLines)> LinesFromRows = new Dictionary<Type, (UIViewType, string)>
        {
            { typeof(UI.Controllers.InventoryItems.MoveItemController), (UIViewType.MoveItemSummary, "ConstructEventLines") },
        };

        /// <summary>Makes the record's lines anew from the rows typed in, before it is recorded or as it closes: whether they made any.</summary>
        private Func<bool> _makeLines;

        /// <summary>The rows of the screen LinesFromRows names, listed by its controller (on a session of its own) under the record's fields.</summary>
        private DataGridView ShowLinesFromRows()
        {
            var (viewType, makeLines) = LinesFromRows[Controller.GetType()];
            var controllerType = UIViewPresenter.GetControllerType(viewType);
            var rowsController = (IController)Activator.CreateInstance(controllerType);
            rowsController.InitializeController(UIContextFactory.ForController(Controller.Context.Presenter.GetNewContext(viewType), controllerType), EntityInfo.Empty);
            FormClosed += (sender, e) => rowsController.Dispose();
            var rows = (IList)controllerType.GetProperty("DataList").GetValue(rowsController);
            var lines = (IList)LinesProperty(DataRecord.GetType()).GetValue(DataRecord);
            var method = Controller.GetType().GetMethod(makeLines);
            _makeLines = () => { lines.Clear(); method.Invoke(Controller, new object[] { rows }); return lines.Count > 0; };
            var grid = CreateGrid(rows);
            grid.Dock = DockStyle.Bottom;
            return grid;
        }

        /// <summary>A column for each part of the rows (PartColumns), its values typed in where the screen makes lines of them.</summary>
        private void AddPartColumns(DataGridView grid, Type itemType)
        {
            if (!PartColumns.TryGetValue(itemType, out var parts))
            {
                return;
            }
            var filling = false;
            Func<DataGridViewCell, object> part = cell => cell.RowIndex < 0 || cell.OwningColumn.DataPropertyName != "" ? null : ((IEnumerable)itemType.GetProperty(parts.Parts).GetValue(cell.OwningRow.DataBoundItem)).Cast<object>()
                .FirstOrDefault(p => (string)p.GetType().GetProperty(parts.Name).GetValue(p) == cell.OwningColumn.Name);
            Action fill = () =>
            {
                filling = true;
                foreach (var row in grid.IsDisposed ? Enumerable.Empty<DataGridViewRow>() : grid.Rows.Cast<DataGridViewRow>())
                {
                    foreach (var p in ((IEnumerable)itemType.GetProperty(parts.Parts).GetValue(row.DataBoundItem)).Cast<object>())
                    {
                        var name = (string)p.GetType().GetProperty(parts.Name).GetValue(p);
                        if (!grid.Columns.Contains(name))
                        {
                            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, HeaderText = name, ValueType = typeof(decimal), ReadOnly = grid.ReadOnly || !LinesFromRows.ContainsKey(Controller.GetType()) });
                        }
                        row.Cells[name].Value = p.GetType().GetProperty(parts.Value).GetValue(p);
                    }
                }
                filling = false;
            };
            // The columns and their values come as the rows do: the list loads in the background, and the grid makes its rows anew after the list tells it so.
            grid.DataBindingComplete += (sender, e) => fill();
            grid.HandleCreated += (sender, e) => grid.BeginInvoke(fill);
            ((System.ComponentModel.IBindingList)grid.DataSource).ListChanged += (sender, e) => { if (grid.IsHandleCreated) grid.BeginInvoke(fill); };
            grid.CellValueChanged += (sender, e) =>
            {
                var cell = e.RowIndex < 0 || filling ? null : grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var p = cell == null ? null : part(cell);
                var value = p?.GetType().GetProperty(parts.Value);
                var typed = cell?.Value is DBNull ? null : cell?.Value;
                if (value != null && !Equals(value.GetValue(p), typed))
                {
                    // The part takes the value typed (a cleared one none); its row's own figures show anew.
                    Perform(() => value.SetValue(p, typed == null ? null : Convert.ChangeType(typed, Nullable.GetUnderlyingType(value.PropertyType) ?? value.PropertyType)));
                    grid.InvalidateRow(e.RowIndex);
                }
            };
            grid.CellFormatting += (sender, e) =>
            {
                if (e.RowIndex >= 0 && part(grid.Rows[e.RowIndex].Cells[e.ColumnIndex]) is object p && p.GetType().GetProperty("IsInvalid")?.GetValue(p) is true)
                {
                    e.CellStyle.ForeColor = Color.Red;
                }
            };
        }
    }
}
