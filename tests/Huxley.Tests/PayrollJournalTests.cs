/*
 * Records one pay run through Process Payroll, reopens the file and starts a second pay run on the
 * following week. From an employee's pay on that run it launches the general journal and checks
 * the first run's lines.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The payroll journal, launched from an employee's pay in a pay run.</summary>
    [Collection("Company file")]
    public class PayrollJournalTests
    {
        /// <summary>Process Payroll's pay period step on the week to the payday, recorded.</summary>
        private static void PayPeriod(OpenCompanyFile file, DateTime payday)
        {
            // Opens Process Payroll the way a user reaches it, which shows the pay period screen
            // read next.
            PayrollReachTests.ProcessPayroll(file);
            var period = View(file, UIViewType.ProcessPayroll_SelectPayPeriod);
            var parameters = (UIPayRunParameters)period.DataRecord;
            parameters.PaymentDate = parameters.PayPeriodEnd = payday;
            // Payday minus 6 through payday gives one weekly period.
            parameters.PayPeriodStart = payday.AddDays(-6);
            Press(period, "Record");
        }

        [Fact]
        public void An_employees_pay_launches_the_payroll_journal_listing_the_pays_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                PayRunTests.Payroll(file);
                file.Window.Show();
                PayPeriod(file, PayRunTests.Payday);
                // The first pay run is recorded with the employees screen's default selection.
                Press(View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay), "Record");

                file.Reopen();
                // Seven days later gives a separate weekly period, so the second run does not
                // overlap the first.
                PayPeriod(file, PayRunTests.Payday.AddDays(7));
                var grid = View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay).Controls.OfType<DataGridView>().Single();
                grid.CurrentCell = grid.Rows[0].Cells["CardName"];
                // OnCellDoubleClick is protected, so reflection raises it to stand for a user
                // double-clicking the first employee and opening that pay.
                grid.GetType().GetMethod("OnCellDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.CurrentCell.ColumnIndex, 0) });
                Press(View(file, UIViewType.ProcessPayroll_PayEmployee), "Launch Journal");
                var journal = View(file, UIViewType.GeneralJournalTransactions);
                ((DateTimePicker)ViewFieldsTests.Field(journal, "Journal Filter", "From Date")).Value = PayRunTests.Payday.AddDays(-3);
                var lines = journal.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>();
                // The first pay's entry balances: debits 1000 + 120 = 1120 and credits 100 + 120 +
                // 900 = 1120, all under PAY000001.
                Assert.Equal(new[] { "PAY000001:1000:0", "PAY000001:0:100", "PAY000001:120:0", "PAY000001:0:120", "PAY000001:0:900" }, lines.Select(l => string.Join(":", new[] { "IdNumber", "Debit", "Credit" }.Select(c => l.Cells[c].FormattedValue))));
            }
        }
    }
}
