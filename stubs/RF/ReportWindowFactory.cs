// Stand-in for the report framework's renderer: a window listing the report name and its parameters.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;

namespace VALNEVIK.Huxley.RF.Framework
{
    public class ReportWindowFactory : IReportsFactory
    {
        public static readonly List<Form> OpenWindows = new List<Form>();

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

        private static string Describe(object value)
        {
            return value is IEnumerable list && !(value is string)
                ? string.Join(", ", list.Cast<object>())
                : value?.ToString();
        }

        public void Dispose()
        {
        }
    }
}
