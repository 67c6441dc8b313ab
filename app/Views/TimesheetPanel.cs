/*
 * Timesheet entry for one employee and one week, run through TimesheetEntryController. Choosing an
 * employee or a date calls Show, which sets the controller's employee, week bounds and hourly
 * categories, then rebinds the grid to the controller's row list. Cell edits mark rows dirty
 * through Entered. The buttons change the row list or the controller, then rebind or reload.
 * Record and Clear also call the recorded callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Timesheet;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Timesheet;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The timesheet: an employee and a week (from the timesheets' first day of the week) chosen,
    /// the employee's hours on each day of the week per hourly payroll category, entered in the
    /// grid, and recorded; a line deleted, the week before copied, the week cleared. Opened by the pay run, it shows the employee and week it was opened on.
    /// </summary>
    public class TimesheetPanel : Panel
    {
        private readonly TimesheetEntryController _controller;
        /// <summary>
        /// Columns are added by hand, and AutoGenerateColumns stays off, so only the category and
        /// the seven day columns show.
        /// </summary>
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AutoGenerateColumns = false };
        /// <summary>
        /// The category column has no data property. Its cells are filled by Rebind and read back
        /// in Entered.
        /// </summary>
        private readonly DataGridViewComboBoxColumn _category = new DataGridViewComboBoxColumn { Name = "PayrollCategory", HeaderText = "Payroll Category", Width = 160 };

        public TimesheetPanel(TimesheetEntryController controller, IMessageBoxAlert alert, Action recorded)
        {
            _controller = controller;
            Dock = DockStyle.Fill;
            var employees = controller.Context.CreateService<ICardService>().GetAllEmployees().Select(c => new UICard(c)).ToList();
            var employee = new ComboBox { Name = "Employee", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, DisplayMember = "Name", DataSource = employees, BindingContext = new BindingContext() };
            // Takes the first DateTime among the entry parameters when one is given and it is not
            // the default value. Otherwise the week starts from today.
            var week = new DateTimePicker { Name = "Week", Format = DateTimePickerFormat.Short, Value = controller.EntInfo?.Parameters?.OfType<DateTime>().FirstOrDefault() is DateTime start && start != default(DateTime) ? start : DateTime.Today };
            _grid.Columns.Add(_category);
            for (var day = 1; day <= 7; day++)
            {
                // Day1 to Day7 bind to the row properties of the same names.
                _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Day" + day, DataPropertyName = "Day" + day, Width = 60 });
            }
            // The edit is committed as soon as the cell is dirty, so a category picked from the
            // list raises CellValueChanged at once, not when the cell is left.
            _grid.CurrentCellDirtyStateChanged += (sender, e) => _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            _grid.CellValueChanged += (sender, e) => ScreenPanels.Perform(alert, "Timesheet", () => Entered(e.RowIndex, e.ColumnIndex));

            Action show = () => ScreenPanels.Perform(alert, "Timesheet", () => Show(employee.SelectedItem as UICard, week.Value.Date));
            // Preselects the employee the controller already holds. This happens before the
            // handlers are attached, so it does not trigger a reload.
            var chosen = employees.FirstOrDefault(c => c.Id == controller.SelectedEmployee?.Id);
            if (chosen != null)
            {
                employee.SelectedItem = chosen;
            }
            employee.SelectedIndexChanged += (sender, e) => show();
            week.ValueChanged += (sender, e) => show();

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { new Label { Text = "Employee", AutoSize = true }, employee, new Label { Text = "Week of", AutoSize = true }, week });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            ScreenPanels.AddButton(buttons, "Close", () => FindForm()?.Close());
            ScreenPanels.AddButton(buttons, "Record", () => ScreenPanels.Perform(alert, "Timesheet", () =>
            {
                // Only the first line without hours is reported. Nothing is saved until there are
                // none.
                if (controller.TimesheetFirstLineWithoutHours is UITimesheetRow empty)
                {
                    // A line without hours would record nothing: the user is told, on the line, before anything is recorded.
                    _grid.CurrentCell = _grid.Rows[controller.TimesheetRowList.IndexOf(empty)].Cells[_category.Index];
                    alert.Show(MessageBoxAlertType.Warning, "A line has no hours. Enter its hours or delete the line.", "Timesheet");
                    return;
                }
                // Every row is passed to SaveChanges, not just the dirty ones.
                controller.SaveChanges(controller.TimesheetRowList.Cast<IUIObject>().ToList());
                recorded();
                // Reloads the week after recording, so the grid shows what was saved.
                show();
            }));
            ScreenPanels.AddButton(buttons, "Add Line", () => ScreenPanels.Perform(alert, "Timesheet", () => { controller.TimesheetRowList.Add(new UITimesheetRow()); Rebind(); }));
            ScreenPanels.AddButton(buttons, "Delete Line", () => ScreenPanels.Perform(alert, "Timesheet", () =>
            {
                if (_grid.CurrentRow?.DataBoundItem is UITimesheetRow line)
                {
                    // The line is handed to the controller before it leaves the list that the grid
                    // shows.
                    controller.DeleteLine(line);
                    controller.TimesheetRowList.Remove(line);
                    Rebind();
                }
            }));
            ScreenPanels.AddButton(buttons, "Copy From Previous", () => ScreenPanels.Perform(alert, "Timesheet", () => { controller.CopyFromPrevious(); Rebind(); }));
            // Clear has no confirmation, and after it the week is reloaded like after Record.
            ScreenPanels.AddButton(buttons, "Clear", () => ScreenPanels.Perform(alert, "Timesheet", () => { controller.ClearTimesheets(); recorded(); show(); }));
            // The grid is added first so it is docked last and fills the space left by the top and
            // bottom panels.
            Controls.Add(_grid);
            Controls.Add(top);
            Controls.Add(buttons);
            show();
        }

        /// <summary>The employee's week, from the timesheets' first day of the week on or before the date chosen, with the employee's hourly categories to choose from.</summary>
        private void Show(UICard employee, DateTime date)
        {
            _controller.SelectedEmployee = employee;
            // Steps back to the week's first day on or before the date. With a Day1Week of value 1
            // and a Thursday (DayOfWeek 4), (4 − 1 + 7) % 7 = 3, so it goes back three days. When
            // the date is already that day, the result is 0.
            _controller.StartDate = date.AddDays(-(((int)date.DayOfWeek - (int)_controller.Day1Week + 7) % 7));
            _controller.EndDate = _controller.StartDate.AddDays(6);
            // With no employee, there are no categories, and Rebind shows no rows.
            _controller.EmployeePayrollCategories = employee == null ? new List<UIPayrollCategoriesLookup>()
                : _controller.Context.CreateService<IPresentationLookupService>().GetHourlyWagesPayrollCategoryLookupByEmployeeCard(employee.Id).Select(c => new UIPayrollCategoriesLookup(c)).ToList();
            _category.Items.Clear();
            _category.Items.AddRange(_controller.EmployeePayrollCategories.Select(c => (object)c.Description).ToArray());
            for (var day = 0; day < 7; day++)
            {
                // Headers show the weekday and day of month, such as "Mon 3", for the week just
                // worked out.
                _grid.Columns["Day" + (day + 1)].HeaderText = _controller.StartDate.AddDays(day).ToString("ddd d");
            }
            _controller.ResetData();
            Rebind();
        }

        private void Rebind()
        {
            // Clearing the data source first makes the grid rebuild its rows even when the same
            // list is assigned again.
            _grid.DataSource = null;
            _grid.DataSource = _controller.SelectedEmployee == null ? null : _controller.TimesheetRowList;
            foreach (var row in _grid.Rows.Cast<DataGridViewRow>().Where(r => r.DataBoundItem is UITimesheetRow))
            {
                // Filling a cell raises CellValueChanged. Entered then returns without marking the
                // row when the description finds the row's own category object.
                row.Cells[_category.Index].Value = ((UITimesheetRow)row.DataBoundItem).PayrollCategory?.Description;
            }
        }

        /// <summary>A category chosen or hours entered mark the line (and the day) changed, to be recorded.</summary>
        private void Entered(int rowIndex, int columnIndex)
        {
            // A header row (index −1) and rows not bound to a timesheet line are ignored.
            if (rowIndex < 0 || !(_grid.Rows[rowIndex].DataBoundItem is UITimesheetRow line))
            {
                return;
            }
            var name = _grid.Columns[columnIndex].Name;
            if (columnIndex == _category.Index)
            {
                // The category is found by its description, so two categories with the same
                // description resolve to the first one.
                var category = _controller.EmployeePayrollCategories.FirstOrDefault(c => c.Description == _grid.Rows[rowIndex].Cells[columnIndex].Value as string);
                if (category == null || category == line.PayrollCategory)
                {
                    return;
                }
                line.PayrollCategory = category;
            }
            else if (name.StartsWith("Day"))
            {
                // The dirty flag is named after the column, so Day3 sets IsDay3Dirty. Each day
                // column needs a matching bool property.
                typeof(UITimesheetRow).GetProperty("Is" + name + "Dirty").SetValue(line, true);
            }
            line.IsDirty = true;
        }
    }
}
