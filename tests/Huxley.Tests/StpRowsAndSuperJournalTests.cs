/*
 * Drives the payroll screens through their buttons to check two things. The first is the
 * reporting-readiness list's rows: one for an employee with no payroll details, and one for a
 * payroll category with no reporting category. The second is the journal that Pay Superannuation
 * launches, before and after a super payment is recorded. Each test records on a live company file
 * and reopens it before asserting, so the checks read stored records rather than what the open
 * screens hold. The shared collection keeps these tests from running in parallel with others in
 * the same collection.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The single touch payroll readiness list's rows of every kind, and the super payments' journal from Pay Superannuation.</summary>
    [Collection("Company file")]
    public class StpRowsAndSuperJournalTests
    {
        /// <summary>
        /// Expects one readiness row for a new, name-only employee card and one for the tax
        /// category. After the tax category is given a reporting category and the file is reopened,
        /// that category's row must be gone while another category's row stays.
        /// </summary>
        [Fact]
        public void The_readiness_list_shows_an_employees_row_telling_what_to_put_right_and_a_payroll_categorys_row_gone_once_its_reporting_category_is_chosen()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // The general payroll information screen is recorded without edits before any card
                // is made.
                Press(ScreenReachTests.FromScreensMenu(file, UIViewType.GeneralPayrollInfo), "Record");
                NewRecordKindsTests.Click(file, "CardList");
                // The card list is switched to employees so that New opens an employee card,
                // recorded with only a name and so left without payroll details.
                NewRecordKindsTests.Choose(View(file, UIViewType.CardList), "Kind", "Employee");
                Press(View(file, UIViewType.CardList), "New");
                ViewFieldsTests.Field(NewRecordKindsTests.Loaded(file, UIViewType.Card), null, "Name").Text = "Kim New";
                Press(View(file, UIViewType.Card), "Record");

                // Reopening makes the readiness list read what was stored rather than what the
                // open screens held.
                file.Reopen();
                var readiness = ScreenReachTests.FromScreensMenu(file, UIViewType.SingleTouchPayrollReadinessCheckView);
                var grid = readiness.Controls.OfType<DataGridView>().Single();
                // The grid fills after the screen opens, so the test waits until more than two
                // rows are present before reading any.
                WaitFor(() => grid.Rows.Count > 2);
                // Each row is flattened to its visible cells' formatted values joined by a bar, so
                // a row reads as description, then message, then the field to put right.
                var cells = grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Where(c => c.Visible).Select(c => c.FormattedValue))).ToList();
                Assert.Contains("Kim New: The employee has no payroll details.|The employee has no payroll details.|PayrollDetails", cells);
                Assert.Contains("PAYG Withholding: The payroll category has no single touch payroll category.|The payroll category has no single touch payroll category.|StpCategory", cells);

                // The category's row opens the category's screen, where its reporting category is chosen.
                LedgerKindsTests.ChooseRow(readiness, r => ((VALNEVIK.Huxley.UI.Model.Interfaces.IUIStpReadinessSummary)r).Description.StartsWith("PAYG"));
                Press(readiness, "Open");
                var tax = View(file, UIViewType.TaxesPayrollCategoryDetail);
                var stp = (ComboBox)ViewFieldsTests.Field(tax, null, "Stp Category");
                // The tax category's reporting-category box must offer exactly these two choices,
                // in this order.
                Assert.Equal(new[] { "PaygWithholding", "EtpTaxWithholding" }, stp.Items.Cast<object>().Select(stp.GetItemText));
                LedgerKindsTests.Pick(stp, "PaygWithholding");
                Press(tax, "Record");

                // After reopening, rows are read through their bound summary objects rather than
                // grid cells. The hourly category's row must remain while no row starts with the
                // tax category's name, so only the category that was given a reporting category
                // leaves the list.
                file.Reopen();
                readiness = ScreenReachTests.FromScreensMenu(file, UIViewType.SingleTouchPayrollReadinessCheckView);
                WaitFor(() => Rows(readiness).Count > 2);
                var kinds = Rows(readiness).Cast<VALNEVIK.Huxley.UI.Model.Interfaces.IUIStpReadinessSummary>().Select(r => r.Description).ToList();
                Assert.Contains("Base Hourly: The payroll category has no single touch payroll category.", kinds);
                Assert.DoesNotContain(kinds, d => d.StartsWith("PAYG"));
            }
        }

        /// <summary>
        /// Checks that the journal launched from Pay Superannuation is empty until a payment is
        /// recorded. Afterwards it must hold that payment's two lines and lead back to the
        /// payment's screen.
        /// </summary>
        [Fact]
        public void Pay_superannuations_journal_is_empty_before_any_super_payment_and_lists_one_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                // The shared helper records pay first, so Pay Superannuation has a first row for
                // the test to tick further down.
                PaySuperannuationTests.PayRecorded(file);
                file.Window.Show();
                // Every alert raised from here on is answered No.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.No);
                file.Presenter.MessageBoxAlert = alert;
                // The command centre opens on its payroll tab, whose Pay Superannuation button the
                // test clicks by control name.
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.Payroll));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "PaySuperannuation").PerformClick();
                var pay = View(file, UIViewType.PaySuperannuation);
                Press(pay, "Launch Journal");
                // With no super payment recorded yet, the launched journal has no rows; it is
                // closed so the next launch opens a fresh one.
                Assert.Empty(Rows(View(file, UIViewType.TransactionJournal)));
                View(file, UIViewType.TransactionJournal).Close();

                // The payment is set up from the bank account, a range from 30 days before pay day
                // up to pay day itself, and a tick on the first row.
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(pay, null, "Account"), "Account 1");
                ((DateTimePicker)ViewFieldsTests.Field(pay, null, "Dated From")).Value = PayRunTests.Payday.AddDays(-30);
                ((DateTimePicker)ViewFieldsTests.Field(pay, null, "Dated To")).Value = PayRunTests.Payday;
                pay.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Checked"].Value = true;
                // The online server folder is pointed at a new temporary folder named with a fresh
                // GUID, so each run starts without a folder left by earlier runs. A sign-in answer
                // is queued before Record.
                VALNEVIK.Huxley.Utilities.Online.OnlineServerFolder.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "huxley-online-" + System.Guid.NewGuid().ToString("N"));
                OnlineServicesTests.AnswerAccountSignIn("alex@example.com", 1);
                Press(pay, "Record");

                // Pay Superannuation and its journal are opened again after reopening, so both
                // read the stored payment.
                file.Reopen();
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.Payroll));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "PaySuperannuation").PerformClick();
                Press(View(file, UIViewType.PaySuperannuation), "Launch Journal");
                var lines = View(file, UIViewType.TransactionJournal).Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>();
                // Each journal line reads ID:debit:credit. The one payment must give a debit line
                // of 120 and a credit line of 120 under the same ID.
                Assert.Equal(new[] { "PS000001:120:0", "PS000001:0:120" }, lines.Select(l => string.Join(":", new[] { "IdNumber", "Debit", "Credit" }.Select(c => l.Cells[c].FormattedValue))));
                // Pay Superannuation is closed first, so that Open on the journal line brings up a
                // screen showing the recorded payment.
                View(file, UIViewType.PaySuperannuation).Close();
                Press(View(file, UIViewType.TransactionJournal), "Open");
                var paid = View(file, UIViewType.PaySuperannuation).Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>();
                // The recorded payment shows one ticked row for the employee with the amount of
                // 120 that the journal carried.
                Assert.Equal(new[] { "Jo Smith:True:120" }, paid.Select(l => string.Join(":", new[] { "CardId", "Checked", "Amount" }.Select(c => l.Cells[c].FormattedValue))));
                // Signs out, pairing with the sign-in answered before Record.
                OnlineSignInAndFilesTests.SignOut();
            }
        }
    }
}
