using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Controllers.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// Report batches: a batch's reports ticked among those the program's report factory offers, and a batch listed run for the print period chosen.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The reports ticked on the report batch screen.</summary>
        private readonly HashSet<(string, ReportTypes)> _batchReports = new HashSet<(string, ReportTypes)>();

        /// <summary>
        /// The reports the program's report factory offers (GetReportsTree), each with a tick, in place of the batch's lines; the reports of a batch
        /// listed are ticked as it opens.
        /// </summary>
        private DataGridView ShowReportBatch(ReportBatchesController batches)
        {
            IList<UIReportBatchLine> reports;
            using (var factory = RFFactory.GetReportsFactory())
            {
                reports = batches.GetReportsTree(factory);
            }
            if (batches.EntInfo.Id != null)
            {
                _batchReports.UnionWith(batches.GetItemById((int)batches.EntInfo.Id).BatchLines.Select(l => (l.Group, l.ReportType)));
            }
            var grid = CreateGrid(reports.ToList());
            grid.Dock = DockStyle.Bottom;
            var tick = new DataGridViewCheckBoxColumn { Name = "Batch", HeaderText = "Batch", ReadOnly = IsReadOnly };
            grid.Columns.Insert(0, tick);
            grid.DataBindingComplete += (sender, e) =>
            {
                foreach (DataGridViewRow row in grid.Rows)
                {
                    var line = (UIReportBatchLine)row.DataBoundItem;
                    row.Cells[tick.Index].Value = _batchReports.Contains((line.Group, line.ReportType));
                }
            };
            grid.CellValueChanged += (sender, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex == tick.Index && grid.Rows[e.RowIndex].DataBoundItem is UIReportBatchLine line)
                {
                    var key = (line.Group, line.ReportType);
                    if (true.Equals(grid.Rows[e.RowIndex].Cells[tick.Index].Value))
                    {
                        _batchReports.Add(key);
                    }
                    else
                    {
                        _batchReports.Remove(key);
                    }
                }
            };
            return grid;
        }

        /// <summary>The batch of the name given and the reports ticked is kept: a new one inserted, one listed updated.</summary>
        private bool SaveReportBatch()
        {
            var batches = (ReportBatchesController)Controller;
            var batch = new UIReportBatch { Name = ((UIReportBatchDetail)DataRecord).BatchName };
            foreach (var line in ((IList<UIReportBatchLine>)_grid.DataSource).Where(l => _batchReports.Contains((l.Group, l.ReportType))))
            {
                batch.BatchLines.Add(line);
            }
            if (batches.EntInfo.Id == null)
            {
                batches.InsertItem(batch);
            }
            else
            {
                batch.Id = (int)batches.EntInfo.Id;
                batches.UpdateItem(batch);
            }
            return true;
        }

        /// <summary>The print periods the list offers, and Print: the reports of the batch chosen, each run by the program's report factory for that period.</summary>
        private void AddReportBatchPrint(FlowLayoutPanel buttons, ReportBatchesListController list)
        {
            var periods = list.GetReportBatchPrintPeriodList();
            var period = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            period.Items.AddRange(periods.Select(p => (object)p.Value).ToArray());
            period.SelectedIndex = 0;
            var row = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            row.Controls.AddRange(new Control[] { new Label { Text = "Print Period", AutoSize = true }, period });
            Controls.Add(row);
            AddButton(buttons, "Print", () => Perform(() =>
            {
                if (!(SelectedItem is UIReportBatchSummary chosen))
                {
                    return;
                }
                var (from, to) = PeriodDates(periods[period.SelectedIndex].Key, Controller.Context.AccountingProperties.LastFiscalMonth);
                using (var factory = RFFactory.GetReportsFactory())
                {
                    foreach (var line in list.GetReportBatch(chosen.Id).BatchLines)
                    {
                        factory.RunReport(line.ReportType, new RFDataParameterCollection { { "FROMDATE", from }, { "TODATE", to } });
                    }
                }
            }));
        }

        /// <summary>The first and last days of a print period, its months, quarters and years those of the financial year (which starts after its last month).</summary>
        private static (DateTime From, DateTime To) PeriodDates(ReportBatchPeriod period, int lastFiscalMonth)
        {
            var today = Utilities.DateUtility.TodayForClient();
            var month = new DateTime(today.Year, today.Month, 1);
            var monthOfYear = (today.Month - lastFiscalMonth % 12 + 11) % 12;
            var quarter = month.AddMonths(-(monthOfYear % 3));
            var year = month.AddMonths(-monthOfYear);
            switch (period)
            {
                case ReportBatchPeriod.MonthToDate:
                    return (month, today);
                case ReportBatchPeriod.QuarterToDate:
                    return (quarter, today);
                case ReportBatchPeriod.YearToDate:
                    return (year, today);
                case ReportBatchPeriod.LastMonth:
                    return (month.AddMonths(-1), month.AddDays(-1));
                case ReportBatchPeriod.LastQuarter:
                    return (quarter.AddMonths(-3), quarter.AddDays(-1));
                default:
                    return (year.AddYears(-1), year.AddDays(-1));
            }
        }
    }
}
