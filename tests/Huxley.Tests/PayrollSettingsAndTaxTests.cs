using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Payroll jobs of a new file: settings entered where Process Payroll's check sends the user, tax file numbers, the super rate change, linked employees, liabilities.</summary>
    [Collection("Company file")]
    public class PayrollSettingsAndTaxTests
    {
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>Process Payroll pressed on the Command Centre's payroll tab, the message boxes its checks show answered OK as they open.</summary>
        private static int ProcessPayroll(OpenCompanyFile file)
        {
            var boxes = 0;
            var answer = new Timer { Interval = 50 };
            answer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    boxes++;
                    box.Close();
                }
            };
            answer.Start();
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
            Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "ProcessPayroll").PerformClick();
            answer.Dispose();
            return boxes;
        }

        [Fact]
        public void Payroll_settings_entered_where_process_payrolls_check_sends_the_user_are_kept_and_the_pay_run_starts()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => DialogResult.No);
                file.Window.Show();
                var path = System.IO.Path.Combine(file.Folder, "taxtables.txt");
                System.IO.File.WriteAllText(path, "[Header]\nRevisionDate=2024-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n99999, 0.2342, 93.2\n");
                file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Screens").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "LoadTaxTable").PerformClick();
                var load = (LoadTaxTablesView)file.Presenter.GetOpenFormOfType(UIViewType.LoadTaxTable);
                load.FilePath = path;
                Buttons(load).Single(b => b.Text == "Load").PerformClick();
                load.Close();

                Assert.Equal(1, ProcessPayroll(file));
                var settings = View(file, UIViewType.GeneralPayrollInfo);
                ((UIPayrollSettings)settings.DataRecord).CurrentYear = 2027;
                Press(settings, "Record");

                file.Reopen();
                Assert.Equal(2027, Database(file).Table<PayrollSettings>().Single().CurrentYear);
                Assert.Contains(Database(file).FindAll<PayrollCategory>(), c => c.Name == "Superannuation Guarantee");
                ProcessPayroll(file);
                WaitFor(() => View(file, UIViewType.ProcessPayroll_SelectPayPeriod) != null);
            }
        }
    }
}
