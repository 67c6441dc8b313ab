/*
 * Carries payroll jobs through their screens on an open company file and checks the stored result
 * after Reopen. The local ProcessPayroll closes modal message boxes with a WinForms timer and
 * counts them. PayRun installs an alert on the presenter and drives a weekly pay run to the
 * employees step. Choose, ChooseField and Field find a control from the label next to it or from
 * its items, and Tick sets a grid checkbox through the grid's edit cycle so the bound row changes.
 * Tests then read tables and, in places, open screens again to check what is stored.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Payroll jobs of a new file: settings entered where Process Payroll's check sends the user, tax file numbers, the super rate change, linked employees, liabilities.</summary>
    [Collection("Company file")]
    public class PayrollSettingsAndTaxTests
    {
        /// <summary>
        /// Read afresh on each call, so after Reopen it reads the reloaded file.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>Process Payroll pressed on the Command Centre's payroll tab, the message boxes its checks show answered OK as they open.</summary>
        private static int ProcessPayroll(OpenCompanyFile file)
        {
            // Counts every modal message box the timer closes while the click is running.
            var boxes = 0;
            var answer = new Timer { Interval = 50 };
            // A modal message box blocks PerformClick, but its message loop still runs Tick every
            // 50 ms on the UI thread, and each tick closes every open MessageBoxForm.
            answer.Tick += (sender, e) =>
            {
                // The open forms are copied to a list first, because closing a form changes
                // Application.OpenForms.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    boxes++;
                    box.Close();
                }
            };
            answer.Start();
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
            Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "ProcessPayroll").PerformClick();
            // The timer stops once the click returns, so a box opened later is not closed or
            // counted.
            answer.Dispose();
            return boxes;
        }

        /// <summary>The first drop-down of the screen offering the row named is set to it.</summary>
        private static void Choose(GenericView screen, string name)
        {
            // Takes the first combo with an item whose text ends in the name, e.g. "Account 1",
            // and selects that item; First throws when none matches.
            var choice = ViewFieldsTests.All(screen).OfType<ComboBox>().First(c => c.Items.Cast<object>().Any(i => i.ToString().EndsWith(name)));
            choice.SelectedItem = choice.Items.Cast<object>().First(i => i.ToString().EndsWith(name));
        }

        /// <summary>The drop-down of the record's field (beside its label) is set to the row named.</summary>
        private static void ChooseField(GenericView screen, string field, string name)
        {
            var label = ViewFieldsTests.All(screen).OfType<Label>().Single(l => l.Text == field);
            // The field's control is the one right after its label in the parent's Controls, so
            // this depends on that layout; the cast throws if it is not a ComboBox.
            var choice = (ComboBox)label.Parent.Controls[label.Parent.Controls.IndexOf(label) + 1];
            choice.SelectedItem = choice.Items.Cast<object>().First(i => i.ToString().EndsWith(name));
        }

        [Fact]
        public void Payroll_settings_entered_where_process_payrolls_check_sends_the_user_are_kept_and_the_pay_run_starts()
        {
            using (var file = new OpenCompanyFile())
            {
                // Every alert question is answered No.
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => DialogResult.No);
                file.Window.Show();
                var path = System.IO.Path.Combine(file.Folder, "taxtables.txt");
                // A tax table file is written into the company folder and loaded through the Load
                // Tax Table screen before Process Payroll runs.
                System.IO.File.WriteAllText(path, "[Header]\nRevisionDate=2024-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n99999, 0.2342, 93.2\n");
                ScreenReachTests.ScreensMenuItems(file).Single(i => i.Text == "LoadTaxTable").PerformClick();
                var load = (LoadTaxTablesView)file.Presenter.GetOpenFormOfType(UIViewType.LoadTaxTable);
                load.FilePath = path;
                Buttons(load).Single(b => b.Text == "Load").PerformClick();
                load.Close();

                // The check shows exactly one message box, and the user is then left on the
                // general payroll settings screen.
                Assert.Equal(1, ProcessPayroll(file));
                var settings = View(file, UIViewType.GeneralPayrollInfo);
                var fund = ViewFieldsTests.All(settings).OfType<Label>().Single(l => l.Text == "Default Superannuation Fund Id");
                // The default fund field next to its label is a drop-down.
                Assert.IsType<ComboBox>(fund.Parent.Controls[fund.Parent.Controls.IndexOf(fund) + 1]);
                ((UIPayrollSettings)settings.DataRecord).CurrentYear = 2027;
                Press(settings, "Record");

                file.Reopen();
                Assert.Equal(2027, Database(file).Table<PayrollSettings>().Single().CurrentYear);
                Assert.Contains(Database(file).FindAll<PayrollCategory>(), c => c.Name == "Superannuation Guarantee");
                // With the settings stored, Process Payroll goes on to the pay-period step.
                ProcessPayroll(file);
                WaitFor(() => View(file, UIViewType.ProcessPayroll_SelectPayPeriod) != null);
            }
        }

        /// <summary>The row's tick clicked in the list's grid: the cell takes an edit and is ticked.</summary>
        private static void Tick(GenericView list, Func<DataGridViewRow, bool> row)
        {
            var grid = ViewFieldsTests.All(list).OfType<DataGridView>().Single();
            // The current cell is the Selected cell of the first matching row.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row).Cells["Selected"];
            // BeginEdit must succeed, which shows the cell is editable.
            Assert.True(grid.BeginEdit(false));
            ((DataGridViewCheckBoxCell)grid.CurrentCell).EditingCellFormattedValue = true;
            // Marks the cell dirty so that EndEdit commits the ticked value to the bound row.
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
        }

        [Fact]
        public void An_employee_linked_to_a_deduction_and_an_exemption_are_ticked_in_their_grids()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.DeductionPayrollCategory);
                Press(list, "New");
                var detail = View(file, UIViewType.DeductionPayrollCategoryDetail);
                ((UIDeductionPayrollCategory)detail.DataRecord).Name = "Union Fees";
                Press(detail, "Linked Employees");
                var employees = View(file, UIViewType.LinkedEmployees);
                Tick(employees, r => ((UILinkedEmployee)r.DataBoundItem).EmployeeName == "Ann Hour");
                employees.Close();
                Press(detail, "Exemptions");
                var exemptions = View(file, UIViewType.ExpenseExemptions);
                Tick(exemptions, r => ((UIExemptPayrollCategory)r.DataBoundItem).Description == "Base Hourly");
                exemptions.Close();
                Press(detail, "Record");

                file.Reopen();
                var fees = Database(file).Table<DeductionPayrollCategory>().Single();
                // The only exemption stored is Base Hourly's id.
                Assert.Equal(new[] { Database(file).FindAll<PayrollCategory>().Single(c => c.Name == "Base Hourly").Id }, fees.ExemptPayrollCategoryIds);
                // Linking shows up as a standard pay line with the fee's category id, and only
                // employee 2, Ann Hour, has one.
                Assert.Equal(new[] { 2 }, Database(file).Table<EmployeePayrollDetails>().Where(d => d.StandardPay.Any(l => l.PayrollCategoryId == fees.Id)).Select(d => d.EmployeeId));
            }
        }

        /// <summary>A pay run from Process Payroll (the super rate question answered No) of the week to the payday, its employees' pays recorded.</summary>
        private static void PayRun(OpenCompanyFile file)
        {
            // The super rate question gets No and everything else gets Yes. The timer in
            // ProcessPayroll also closes any form-based box.
            file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => m.StartsWith("The superannuation guarantee rate") ? DialogResult.No : DialogResult.Yes);
            ProcessPayroll(file);
            // A second press follows when the first leaves no Process Payroll view, and the wait
            // then covers the pay-period step.
            if (View(file, UIViewType.ProcessPayroll) == null)
            {
                ProcessPayroll(file);
            }
            WaitFor(() => View(file, UIViewType.ProcessPayroll_SelectPayPeriod) != null);
            var period = View(file, UIViewType.ProcessPayroll_SelectPayPeriod);
            var parameters = (VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive.UIPayRunParameters)period.DataRecord;
            // The same seven-day week up to Payday as the other pay runs.
            parameters.PaymentDate = parameters.PayPeriodEnd = PayRunTests.Payday;
            parameters.PayPeriodStart = PayRunTests.Payday.AddDays(-6);
            Press(period, "Record");
            var employees = View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay);
            Press(employees, "Record");
        }

        [Fact]
        public void A_percentage_expense_with_its_accounts_and_wages_category_chosen_by_name_is_charged_only_on_that_categorys_wages()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = PayrollJobsTests.Setup(file);
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.ExpensePayrollCategory);
                Press(list, "New");
                var detail = View(file, UIViewType.ExpensePayrollCategoryDetail);
                var expense = (UIExpensePayrollCategory)detail.DataRecord;
                expense.Name = "Workers Compensation";
                // The expense is 1.5 percent, worked out on the Base Salary wages chosen below.
                expense.IsCalculationBasisPercentage = true;
                expense.CalculationBasisPercentage = 1.5m;
                // Accounts and the basis category are picked by the ending of their item text,
                // next to their labels.
                ChooseField(detail, "Linked Account Id", "Account 2");
                ChooseField(detail, "Payable Account Id", "Account 3");
                ChooseField(detail, "Calculation Basis Payroll Category Id", "Base Salary");
                Press(detail, "Linked Employees");
                var employees = View(file, UIViewType.LinkedEmployees);
                Tick(employees, r => ((UILinkedEmployee)r.DataBoundItem).EmployeeName == "Jo Smith");
                // Both employees are linked, so each pay gets an expense line.
                Tick(employees, r => ((UILinkedEmployee)r.DataBoundItem).EmployeeName == "Ann Hour");
                employees.Close();
                Press(detail, "Record");
                PayRun(file);

                file.Reopen();
                var stored = Database(file).Table<ExpensePayrollCategory>().Single();
                // The stored ids are 2 and 3 for the accounts ending in "Account 2" and "Account
                // 3", plus the Base Salary id.
                Assert.Equal(new int?[] { 2, 3, db.FindAll<PayrollCategory>().Single(c => c.Name == "Base Salary").Id }, new[] { stored.LinkedAccountId, stored.PayableAccountId, stored.CalculationBasisPayrollCategoryId });
                // SingleOrDefault gives null when a pay has no expense line, so the expected 0
                // shows that Ann's line exists.
                var pays = Database(file).Table<EmployeePaymentEvent>().OrderBy(p => p.EmployeeId).Select(p => p.Lines.SingleOrDefault(l => l.Type == PayrollCategoryType.Expense)?.Amount);
                // Ordered by employee id: 1.5% of Jo's 1000 salary is 15, and Ann has no Base
                // Salary wages, so 0.
                Assert.Equal(new decimal?[] { 15m, 0m }, pays);
            }
        }

        [Fact]
        public void Tax_file_numbers_and_super_funds_chosen_on_the_payroll_details_give_the_pay_run_the_tax_of_the_table_and_name_the_funds_on_pay_superannuation()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = PayrollJobsTests.Setup(file);
                // Tax file numbers are cleared so that only the screen entry below sets them.
                db.Table<EmployeePayrollDetails>().ToList().ForEach(d => d.TaxFileNumber = null);
                db.Table<SuperannuationFund>().Add(new SuperannuationFund { Id = 1, Description = "Good Super Fund" });
                db.Table<SuperannuationFund>().Add(new SuperannuationFund { Id = 2, Description = "Harbour Super" });
                db.Save();
                foreach (var (name, fund) in new[] { ("Jo Smith", "Good Super Fund"), ("Ann Hour", "Harbour Super") })
                {
                    Press(PayrollReachTests.Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Name == name, UIViewType.Card), "Payroll Details");
                    var details = View(file, UIViewType.EmployeePayrollDetails);
                    // The tax file number box is found by its binding to TaxFileNumber, not by a
                    // label.
                    ViewFieldsTests.All(details).OfType<TextBox>().Single(c => c.DataBindings.Count > 0 && c.DataBindings[0].BindingMemberInfo.BindingField == "TaxFileNumber").Text = "123456782";
                    Assert.Contains("PAYG Withholding", ViewFieldsTests.All(details).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => r.Cells["PayrollCategoryName"].Value));
                    ChooseField(details, "Superannuation Fund Id", fund);
                    Press(details, "Record");
                    // All forms are closed so the next employee's card opens from a fresh list.
                    file.Presenter.CloseAllFormsExcept();
                }
                PayRun(file);

                file.Reopen();
                // Jo's weekly 1000 on the table's line of 0.2 less 100: 0.2 x 1000.99 - 100 = 100.
                var tax = Database(file).Table<EmployeePaymentEvent>().OrderBy(p => p.EmployeeId).Select(p => p.Lines.Single(l => l.Type == PayrollCategoryType.Tax).Amount);
                Assert.Equal(new[] { 100m, 128m }, tax);
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "PaySuperannuation").PerformClick();
                var super = View(file, UIViewType.PaySuperannuation);
                Field<DateTimePicker>(super, "Dated From").Value = PayRunTests.Payday.AddDays(-30);
                Field<DateTimePicker>(super, "Dated To").Value = PayRunTests.Payday;
                var rows = ViewFieldsTests.All(super).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>();
                // The fund names are sorted, so the order of the rows is not tested.
                Assert.Equal(new[] { "Good Super Fund", "Harbour Super" }, rows.Select(r => r.Cells["SuperannuationFundName"].Value).OrderBy(n => n));
            }
        }

        [Fact]
        public void Yes_to_the_super_rate_question_updates_the_rate_of_the_category_ticked()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                // This alert goes on the presenter; the assistant's own alert is replaced below.
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert();
                var answer = new Timer { Interval = 50 };
                answer.Tick += (sender, e) =>
                {
                    // The timer polls until the rate change assistant is open and then stops
                    // itself, so the edits run once.
                    var assistant = Application.OpenForms.OfType<GenericView>().FirstOrDefault(v => v.ViewType == UIViewType.SuperRateChangeAssistant);
                    if (assistant != null)
                    {
                        answer.Stop();
                        // The controller's private _messageBoxAlert field is set by reflection so
                        // that its questions are answered OK.
                        typeof(VALNEVIK.Huxley.UI.Controllers.Payroll.SuperRateChangeAssistant.SuperRateChangeAssistantController).GetField("_messageBoxAlert", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .SetValue(assistant.Controller, new PayRunTests.AnsweringAlert(m => DialogResult.OK));
                        var grid = ViewFieldsTests.All(assistant).OfType<DataGridView>().Single();
                        // Row 0's new rate is typed through the editing control as 12, then its
                        // Checked cell is ticked and committed the same way as in Tick.
                        grid.CurrentCell = grid.Rows[0].Cells["NewRate"];
                        Assert.True(grid.BeginEdit(true));
                        grid.EditingControl.Text = "12";
                        grid.EndEdit();
                        grid.CurrentCell = grid.Rows[0].Cells["Checked"];
                        Assert.True(grid.BeginEdit(false));
                        ((DataGridViewCheckBoxCell)grid.CurrentCell).EditingCellFormattedValue = true;
                        grid.NotifyCurrentCellDirty(true);
                        grid.EndEdit();
                        Press(assistant, "OK");
                    }
                };
                answer.Start();
                ProcessPayroll(file);
                // A stopped timer shows that the assistant was reached during Process Payroll.
                Assert.False(answer.Enabled);

                file.Reopen();
                // The single super expense category is stored with the new rate of 12.
                Assert.Equal(12m, Database(file).Table<SuperannuationExpensePayrollCategory>().Single().CalculationBasisPercentage);
            }
        }

        [Fact]
        public void A_pay_liability_of_two_lines_is_paid_from_the_liabilities_listed_with_their_total()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                PayRun(file);
                // Screens left open by the pay run are closed before the liabilities screen opens.
                file.Presenter.CloseAllFormsExcept();
                var screen = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollLiabilities);
                var payment = (UIPayLiabilityEvent)screen.DataRecord;
                // The liability type combo is the one whose DataSource array starts with a
                // PayLiabilityType.
                var kind = ViewFieldsTests.All(screen).OfType<ComboBox>().Single(c => c.DataSource is object[] kinds && kinds.FirstOrDefault() is PayLiabilityType);
                kind.SelectedItem = PayLiabilityType.Superannuation;
                payment.FromDate = PayRunTests.Payday.AddDays(-30);
                payment.ToDate = PayRunTests.Payday;
                // The grid is told apart by its data source type.
                var grid = ViewFieldsTests.All(screen).OfType<DataGridView>().Single(g => g.DataSource is System.Collections.Generic.IList<UIPayLiabilityInformation>);
                // Two super lines are listed, 115 and 131.1, sorted, and the total label shows
                // their sum: 115 + 131.1 = 246.10.
                Assert.Equal(new[] { 115m, 131.1m }, grid.Rows.Cast<DataGridViewRow>().Select(r => ((UIPayLiabilityInformation)r.DataBoundItem).Amount).OrderBy(a => a));
                Assert.Equal("Total: 246.10", ViewFieldsTests.All(screen).Single(c => c.Name == "CheckedLiabilityAmounts").Text);
                Choose(screen, "Account 1");
                // The payment is dated a week after Payday, from the account ending in "Account
                // 1".
                payment.DateOccurred = PayRunTests.Payday.AddDays(7);
                Press(screen, "Record");

                file.Reopen();
                // The stored payment keeps both lines.
                Assert.Equal(new[] { 115m, 131.1m }, Database(file).Table<PayLiability>().Single().Lines.Select(l => l.Amount).OrderBy(a => a));
                // Find Transactions on Account 1 lists the 246.1 credit, which opens back on the
                // liabilities screen with the same two lines.
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(find, null, "Account ID"), "Account 1");
                Press(find, "Search");
                WaitFor(() => Rows(find).Cast<UIFindTransactionDebitCreditSummary>().Any(r => r.Credit == 246.1m));
                LedgerKindsTests.ChooseRow(find, r => ((UIFindTransactionDebitCreditSummary)r).Credit == 246.1m);
                Press(find, "Open");
                var paid = ViewFieldsTests.All(View(file, UIViewType.PayrollLiabilities)).OfType<DataGridView>().Single(g => g.DataSource is System.Collections.Generic.IList<UIPayLiabilityInformation>);
                Assert.Equal(new[] { 115m, 131.1m }, paid.Rows.Cast<DataGridViewRow>().Select(r => ((UIPayLiabilityInformation)r.DataBoundItem).Amount).OrderBy(a => a));
            }
        }

        [Fact]
        public void The_fair_work_and_share_scheme_choices_of_an_online_file_are_kept_by_the_onboarding_service()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SetupUsersImportTests.RecordingAlert();
                file.Window.Show();
                // Upload makes an online copy of the file, and OpenOnline opens it by its id.
                var online = OnlineSignInAndFilesTests.Upload(file);
                OnlineSignInAndFilesTests.OpenOnline(file, online.Id);
                var settings = ScreenReachTests.FromScreensMenu(file, UIViewType.GeneralPayrollInfo);
                // Both settings are set through their controls, found by their labels.
                Field<CheckBox>(settings, "Has Fair Work Information Statement Setting").Checked = true;
                Field<Control>(settings, "Eso Options Settings").Text = "Always, send every time";
                Press(settings, "Record");

                // Opening the online file again reads back what the service kept.
                OnlineSignInAndFilesTests.OpenOnline(file, online.Id);
                var reopened = ScreenReachTests.FromScreensMenu(file, UIViewType.GeneralPayrollInfo);
                Assert.True(Field<CheckBox>(reopened, "Has Fair Work Information Statement Setting").Checked);
                Assert.Equal("Always, send every time", Field<Control>(reopened, "Eso Options Settings").Text);
                // Signs out of the online service at the end of the test.
                OnlineSignInAndFilesTests.SignOut();
            }
        }

        /// <summary>The control of the record's field (beside its label).</summary>
        private static T Field<T>(GenericView screen, string field) where T : Control
        {
            // The same label-then-next-control lookup as ChooseField, cast to the type asked for;
            // the cast throws if the control is of another type.
            var label = ViewFieldsTests.All(screen).OfType<Label>().Single(l => l.Text == field);
            return (T)label.Parent.Controls[label.Parent.Controls.IndexOf(label) + 1];
        }
    }
}
