// Stand-in for the report framework's renderer: a window listing the report name and its parameters;
// it cannot write a report to a PDF file.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.RF.Framework
{
    public class ReportWindowFactory : IReportsFactory
    {
        public static readonly List<Form> OpenWindows = new List<Form>();

        /// <summary>The report window is the same whether or not it is asked to be modal or a drill-down.</summary>
        public void RunReport(ReportTypes reportType, RFDataParameterCollection parameters, bool isModal, bool isDrillDown)
        {
            RunReport(reportType, parameters);
        }

        public void RunReport(ReportTypes reportType, RFDataParameterCollection parameters)
        {
            var text = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            text.Lines = new[] { "Report: " + reportType, "" }
                .Concat(parameters.Select(p => p.Key + " = " + Describe(p.Value)))
                .ToArray();
            var window = new Form { Text = reportType.ToString(), Width = 480, Height = 320, StartPosition = FormStartPosition.CenterScreen };
            window.Controls.Add(text);
            window.FormClosed += (s, e) => OpenWindows.Remove(window);
            OpenWindows.Add(window);
            window.Show();
        }

        /// <summary>The renderer cannot write reports to files, so no PDF is made.</summary>
        public bool GeneratePdfReport(ReportTypes reportType, RFDataParameterCollection parameters, string filePath)
        {
            return false;
        }

        private static string Describe(object value)
        {
            return value is IEnumerable list && !(value is string)
                ? string.Join(", ", list.Cast<object>())
                : value?.ToString();
        }

        /// <summary>The reports it can run, grouped as the report batches offer them.</summary>
        public DataSet GetReportTrees()
        {
            var set = new DataSet();
            var groups = set.Tables.Add("ReportGroup");
            groups.Columns.Add("Id", typeof(int));
            groups.Columns.Add("Name", typeof(string));
            var subGroups = set.Tables.Add("ReportSubGroup");
            subGroups.Columns.Add("Id", typeof(int));
            subGroups.Columns.Add("GrpId", typeof(int));
            subGroups.Columns.Add("Name", typeof(string));
            var reports = set.Tables.Add("ReportType");
            reports.Columns.Add("subGrpId", typeof(int));
            reports.Columns.Add("ReportType", typeof(ReportTypes));
            reports.Columns.Add("Name", typeof(string));
            foreach (var byGroup in UIReportBatch.BatchLineDictionary.Values.GroupBy(l => l.Group))
            {
                var groupId = groups.Rows.Add(groups.Rows.Count + 1, byGroup.Key)[0];
                foreach (var bySubGroup in byGroup.GroupBy(l => l.SubGroup))
                {
                    var subGroupId = subGroups.Rows.Add(subGroups.Rows.Count + 1, groupId, bySubGroup.Key)[0];
                    foreach (var line in bySubGroup)
                    {
                        reports.Rows.Add(subGroupId, line.ReportType, line.Name);
                    }
                }
            }
            return set;
        }

        public void Dispose()
        {
        }
    }
}
