/*
 * Drives payroll work through the program's own screens on an open company file, then reopens the
 * file and reads the stored tables to prove each change was recorded. A test builds its data
 * first, with PayrollJobsTests.Setup, WithKim or LedgerBankingJobsTests.NewFile. It then opens a
 * screen from the Command Centre or the Screens menu, edits the screen's DataRecord or its
 * controls and presses its buttons by caption. ProcessPayroll installs an alert on the presenter
 * that answers every later message box of the test. Open selects a row of a list and opens it, and
 * PayrollSettingsAndTaxTests uses it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Payroll reached from the program's start: Process Payroll's steps, the payroll settings, employees' payroll details, pay slips by e-mail, timesheets.</summary>
    [Collection("Company file")]
    public class PayrollReachTests
    {
        /// <summary>
        /// Each call reads the presenter's active file afresh, so after Reopen it reads the file as
        /// reloaded from disk.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>Process Payroll pressed on the Command Centre's payroll tab; the question to update the super rates is answered No (keep them).</summary>
        internal static PayRunTests.AnsweringAlert ProcessPayroll(OpenCompanyFile file)
        {
            // Only messages that begin with the super guarantee rate text get No, so the rates are
            // kept; every other question gets Yes. The alert is returned so a caller can read the
            // messages it answered.
            var alert = new PayRunTests.AnsweringAlert(m => m.StartsWith("The superannuation guarantee rate") ? DialogResult.No : DialogResult.Yes);
            file.Presenter.MessageBoxAlert = alert;
            // The Payroll tab has to be shown before its ProcessPayroll button can be found;
            // Single throws unless exactly one button has that name.
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
            Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "ProcessPayroll").PerformClick();
            // If the first click leaves no Process Payroll view open, the button is clicked a
            // second time before the wait below.
            if (View(file, UIViewType.ProcessPayroll) == null)
            {
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "ProcessPayroll").PerformClick();
            }
            // Returns only once the pay-period step is open, so callers can read that view's
            // DataRecord straight away.
            WaitFor(() => View(file, UIViewType.ProcessPayroll_SelectPayPeriod) != null);
            return alert;
        }

        [Fact]
        public void The_payroll_settings_are_set_on_their_screen_from_the_screens_menu()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var settings = ScreenReachTests.FromScreensMenu(file, UIViewType.GeneralPayrollInfo);
                ((UIPayrollSettings)settings.DataRecord).CurrentYear = 2027;
                Press(settings, "Record");

                // The reads below come after Reopen, so they prove the settings reached the file
                // and not just the open screen.
                file.Reopen();
                Assert.Equal(2027, Database(file).Single<PayrollSettings>().CurrentYear);
                // The settings record is stored with the Superannuation Guarantee category
                // alongside it.
                Assert.Contains(Database(file).FindAll<PayrollCategory>(), c => c.Name == "Superannuation Guarantee");
            }
        }

        [Fact]
        public void Process_payroll_from_the_command_centre_leads_a_pay_run_of_two_employees_to_their_recorded_pays()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                ProcessPayroll(file);
                var period = View(file, UIViewType.ProcessPayroll_SelectPayPeriod);
                var parameters = (UIPayRunParameters)period.DataRecord;
                // Payment date and period end are both Payday, and the start is six days earlier,
                // so the period runs seven days, Payday-6 through Payday.
                parameters.PaymentDate = parameters.PayPeriodEnd = PayRunTests.Payday;
                parameters.PayPeriodStart = PayRunTests.Payday.AddDays(-6);
                Press(period, "Record");
                var employees = View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay);
                // The employees step is recorded with whatever pays it lists by default, without
                // edits.
                Press(employees, "Record");
                Assert.NotNull(View(file, UIViewType.ProcessPayroll_ProcessPayments));

                file.Reopen();
                // The pays are ordered by employee id, so 900 belongs to the lower id and 1012 to
                // employee 2, who is Ann Hour in the next test.
                Assert.Equal(new[] { 900m, 1012m }, Database(file).Table<EmployeePaymentEvent>().OrderBy(p => p.EmployeeId).Select(p => p.Amount));
            }
        }

        [Fact]
        public void A_pay_run_s_cash_pays_are_recorded_on_spend_money_and_its_pay_cheques_listed_for_printing_from_its_payments_step()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                // Ann Hour is paid in cash, as chosen on her card's payment details; Jo Smith by cheque.
                var card = TimeBillingSalesTests.OpenCard(file, "Ann Hour");
                // The payment method is chosen on the card's Payment Details screen, and Record
                // there saves it to the card.
                Press(card, "Payment Details");
                var details = View(file, UIViewType.CardPaymentDetailsEmployee);
                var method = (ComboBox)ViewFieldsTests.Field(details, null, "Payment Method");
                LedgerKindsTests.Pick(method, "Cash");
                Press(details, "Record");
                ProcessPayroll(file);
                var parameters = (UIPayRunParameters)View(file, UIViewType.ProcessPayroll_SelectPayPeriod).DataRecord;
                parameters.PaymentDate = parameters.PayPeriodEnd = PayRunTests.Payday;
                parameters.PayPeriodStart = PayRunTests.Payday.AddDays(-6);
                Press(View(file, UIViewType.ProcessPayroll_SelectPayPeriod), "Record");
                Press(View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay), "Record");
                // The payments step launches Spend Money for the cash pays it holds.
                Press(View(file, UIViewType.ProcessPayroll_ProcessPayments), "Launch Spend Money");
                var spend = View(file, UIViewType.SpendMoney);
                var account = (ComboBox)ViewFieldsTests.Field(spend, null, "Account");
                // The paying account is the item whose text ends in "Account 1".
                account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(a => a.ToString().EndsWith("Account 1"));
                var line = spend.Controls.OfType<DataGridView>().Single().Rows[0];
                // The first line's account cell is given the cell's own item that ends in "Account
                // 2", so the value is one the combo cell accepts.
                line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith("Account 2"));
                Press(spend, "Record");

                file.Reopen();
                // Card 2 is Ann Hour, now stored with the cash method.
                Assert.Equal(PayMethod.Cash, Database(file).Table<Card>().Single(c => c.Id == 2).PaymentMethod);
                var cash = Database(file).Table<CashPayment>().Single();
                // One assert covers the paid amount, the date and the single line's amount: Ann's
                // 1012 on Payday.
                Assert.Equal(new object[] { 1012m, PayRunTests.Payday, 1012m }, new object[] { cash.PaidAmount, cash.DateOccurred, cash.Lines.Single().Amount });
                // After Reopen the payments step is reached from the Screens menu, and that step
                // launches Print Paycheques.
                Press(ScreenReachTests.FromScreensMenu(file, UIViewType.ProcessPayroll_ProcessPayments), "Launch Print Paycheques");
                var cheques = View(file, UIViewType.Cheque_PrintPayCheques);
                // The list is polled until it has rows, not read as soon as the screen opens.
                WaitFor(() => Rows(cheques).Count > 0);
                // Only Jo Smith's 900 is listed, because Ann's 1012 was paid in cash.
                Assert.Equal(new object[] { "Jo Smith", 900m }, Rows(cheques).Cast<VALNEVIK.Huxley.UI.Model.Facades.Banking.UIPrintingChequesSummary>().SelectMany(c => new object[] { c.Payee, c.Amount }));
            }
        }

        [Fact]
        public void A_pay_cheque_names_the_employee_by_first_and_last_name_on_print_paycheques_and_print_cheques()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // The company has a single employee, Strand, set up with the amount given.
                PayRunTests.Employees(file, ("Strand", 52000m));
                var card = TimeBillingSalesTests.OpenCard(file, "Strand");
                // Name2 takes "Liv", and the expected payee "Liv Strand" puts that name before the
                // card's name.
                ViewFieldsTests.Field(card, null, "Name2").Text = "Liv";
                Press(card, "Record");
                // PayWeek records the week's pay that produces the cheque.
                PayRunTests.PayWeek(file);

                file.Reopen();
                Press(ScreenReachTests.FromScreensMenu(file, UIViewType.ProcessPayroll_ProcessPayments), "Launch Print Paycheques");
                // The same payee is checked on both the pay-cheque list and the general cheque
                // printing list.
                foreach (var cheques in new[] { View(file, UIViewType.Cheque_PrintPayCheques), ScreenReachTests.FromScreensMenu(file, UIViewType.PrintingCheques) })
                {
                    WaitFor(() => Rows(cheques).Count > 0);
                    Assert.Equal(new[] { "Liv Strand" }, Rows(cheques).Cast<VALNEVIK.Huxley.UI.Model.Facades.Banking.UIPrintingChequesSummary>().Select(c => c.Payee));
                }
            }
        }

        [Fact]
        public void The_pay_run_s_steps_the_super_to_pay_and_an_item_move_list_their_lines_without_add_line()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                // Listed finds the open view of a screen and fills the dates its rows depend on.
                // It then asserts the grid's row count and that no Add Line button exists, and
                // returns the view so the caller can press on it.
                GenericView Listed(UIViewType screen, int rows)
                {
                    var view = View(file, screen);
                    // The pay-period step needs its dates set before its Record can go on to the
                    // employees step.
                    if (screen == UIViewType.ProcessPayroll_SelectPayPeriod)
                    {
                        var parameters = (UIPayRunParameters)view.DataRecord;
                        parameters.PaymentDate = parameters.PayPeriodEnd = PayRunTests.Payday;
                        parameters.PayPeriodStart = PayRunTests.Payday.AddDays(-6);
                    }
                    // Both super screens list by date range, so rows are counted only after the
                    // range is set to the 30 days up to Payday.
                    if (screen == UIViewType.PaySuperannuation || screen == UIViewType.PaySuperannuationModal)
                    {
                        ((DateTimePicker)ViewFieldsTests.Field(view, null, "Dated From")).Value = PayRunTests.Payday.AddDays(-30);
                        ((DateTimePicker)ViewFieldsTests.Field(view, null, "Dated To")).Value = PayRunTests.Payday;
                    }
                    Assert.Equal(rows, view.Controls.OfType<DataGridView>().Single().Rows.Count);
                    Assert.DoesNotContain(Buttons(view), b => b.Text == "Add Line");
                    return view;
                }
                ProcessPayroll(file);
                // The pay-period step's grid is empty, while the employees step lists both
                // employees.
                Press(Listed(UIViewType.ProcessPayroll_SelectPayPeriod, 0), "Record");
                Press(Listed(UIViewType.ProcessPayroll_SelectEditEmployeesPay, 2), "Record");

                // Reopening makes the second pass find a recorded pay run, so Pay Superannuation
                // has two lines to list.
                file.Reopen();
                ProcessPayroll(file);
                // Launched from Process Payroll, Pay Superannuation opens as its modal form, which
                // is closed before the pay run goes on.
                Press(View(file, UIViewType.ProcessPayroll), "Launch Pay Superannuation");
                Listed(UIViewType.PaySuperannuationModal, 2).Close();
                Press(Listed(UIViewType.ProcessPayroll_SelectPayPeriod, 0), "Record");
                // The second pay run is only listed, never recorded.
                Listed(UIViewType.ProcessPayroll_SelectEditEmployeesPay, 2);
                // From the Command Centre, the same screen opens as its non-modal form.
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "PaySuperannuation").PerformClick();
                Listed(UIViewType.PaySuperannuation, 2);
                ScreenReachTests.FromScreensMenu(file, UIViewType.MoveItem);
                // The item move screen also opens with no lines and no Add Line button.
                Listed(UIViewType.MoveItem, 0);
            }
        }

        [Fact]
        public void The_pay_slips_of_a_pay_run_are_printed_from_process_payroll_and_e_mailed_to_the_outbox()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = PayrollJobsTests.Setup(file);
                db.Table<EmployeePayrollDetails>().ToList().ForEach(d => { d.PaySlipDelivery = PaySlipDeliveryOptions.Email; d.PaySlipEmail = "pay" + d.EmployeeId + "@example.com"; });
                // Saved before the pay run context reads the details.
                db.Save();
                // The pay run is recorded through PayRunContext instead of the screens:
                // StartPayRun with weekly parameters, then ExecutePayRun on the container's
                // payment templates.
                var context = new VALNEVIK.Huxley.UI.Model.Context.ARLive.PayRunContext(file.Context());
                context.StartPayRun(PayRunTests.Parameters(VALNEVIK.Huxley.API.Enums.Payroll.EmployeePaymentFrequency.Weekly), null);
                context.ExecutePayRun(context.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true);
                // Process Payroll is opened only to reach its pay-slip button.
                ProcessPayroll(file);

                Press(View(file, UIViewType.ProcessPayroll), "Launch Print Email Pay Slips");
                var slips = View(file, UIViewType.PayRun_PayslipOptionsView);
                // Both pays must be listed before they are ticked.
                WaitFor(() => Rows(slips).Count == 2);
                Rows(slips).Cast<UIEmployeePaymentEventSummary>().ToList().ForEach(r => r.Checked = true);
                Press(slips, "Print");
                // The e-mail list is a separate screen opened from the Screens menu, and its rows
                // are ticked again.
                var email = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintPaySlipsEmail);
                WaitFor(() => Rows(email).Count == 2);
                Rows(email).Cast<UIEmployeePaymentEventSummary>().ToList().ForEach(r => r.Checked = true);
                Press(email, "Send E-mail");

                file.Reopen();
                // Both ticked slips are printed into a single PDF in the Company Printed folder.
                Assert.Single(Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf"));
                Assert.Contains(Directory.GetFiles(Path.Combine(file.Folder, "Company Outbox"), "*.eml").Select(File.ReadAllText), t => t.Contains("pay2@example.com"));
                // After the e-mail, every pay event's slip status is EmailedPaySlip.
                Assert.All(Database(file).Table<EmployeePaymentEvent>(), p => Assert.Equal(DocumentAction.EmailedPaySlip, p.PaySlipStatus));
            }
        }
        [Fact]
        public void A_timesheet_week_is_copied_to_the_next_a_line_deleted_and_the_week_cleared_on_its_screen()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                // OK answers every message, and the alert keeps the text that the assert on the
                // missing hours reads.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                var week = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollTimesheet);
                var grid = ViewFieldsTests.All(week).OfType<DataGridView>().Single();
                var monday = (DateTimePicker)ViewFieldsTests.All(week).Single(c => c.Name == "Week");
                ((ComboBox)ViewFieldsTests.All(week).Single(c => c.Name == "Employee")).SelectedIndex = 1;
                // Week(n) moves the picker to Payday-4+7n: Week(0) is Payday-4, Week(1) is
                // Payday+3 and Week(2) is Payday+10, the date of the entry that remains.
                void Week(int n) => monday.Value = PayRunTests.Payday.AddDays(-4 + 7 * n);
                Week(0);
                // The first line gets 8 hours on Day1; the second gets a category and no hours.
                Press(week, "Add Line");
                grid.Rows[0].Cells["PayrollCategory"].Value = "Base Hourly";
                grid.Rows[0].Cells["Day1"].Value = 8m;
                Press(week, "Add Line");
                grid.Rows[1].Cells["PayrollCategory"].Value = "Base Hourly";
                Press(week, "Record");
                // Record is refused with exactly one message while a line has no hours.
                Assert.Equal("A line has no hours. Enter its hours or delete the line.", alert.Messages.Single());
                Press(week, "Delete Line");
                Press(week, "Record");
                // Week 1 copies week 0, and week 2 copies week 1, so each week gets 8 hours on its
                // first day.
                foreach (var n in new[] { 1, 2 })
                {
                    Week(n);
                    Press(week, "Copy From Previous");
                    Press(week, "Record");
                }
                // No Record follows these steps, but the single entry left at the end shows the
                // hours of weeks 0 and 1 gone.
                Week(1);
                Press(week, "Delete Line");
                Week(0);
                Press(week, "Clear");

                file.Reopen();
                var entry = Database(file).Table<TimesheetEntry>().Single();
                // What remains is week 2's copy: employee 2, Payday+10, 8 hours.
                Assert.Equal(new object[] { 2, PayRunTests.Payday.AddDays(10), 8m }, new object[] { entry.EmployeeId, entry.Date, entry.Hours });
            }
        }

        [Fact]
        public void The_previous_week_is_copied_beside_a_line_added_with_no_category_yet()
        {
            using (var file = new OpenCompanyFile())
            {
                PayrollJobsTests.Setup(file);
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                var week = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollTimesheet);
                var grid = ViewFieldsTests.All(week).OfType<DataGridView>().Single();
                var monday = (DateTimePicker)ViewFieldsTests.All(week).Single(c => c.Name == "Week");
                ((ComboBox)ViewFieldsTests.All(week).Single(c => c.Name == "Employee")).SelectedIndex = 1;
                // Week 0 is Payday-4; Payday+3 below is the next week.
                monday.Value = PayRunTests.Payday.AddDays(-4);
                Press(week, "Add Line");
                grid.Rows[0].Cells["PayrollCategory"].Value = "Base Hourly";
                grid.Rows[0].Cells["Day1"].Value = 8m;
                Press(week, "Record");
                monday.Value = PayRunTests.Payday.AddDays(3);
                // A line with no category yet is added before the copy.
                Press(week, "Add Line");
                Press(week, "Copy From Previous");

                // Copying beside the blank line raises no message, and the 8 hours from the week
                // before appear in some row.
                Assert.Empty(alert.Messages);
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => 8m.Equals(r.Cells["Day1"].Value));
            }
        }

        /// <summary>The payroll setup, and Kim (card 3), an employee with no payroll details yet, or with none on standard pay.</summary>
        private static CompanyFileDatabase WithKim(OpenCompanyFile file, bool details)
        {
            var db = PayrollJobsTests.Setup(file);
            // Id 3 comes after the two employees from Setup, and "Kim New" is the name the tests
            // look up.
            db.Table<Card>().Add(new Card { Id = 3, Type = CardType.Employee, CardID = "E3", Name = "Kim New" });
            if (details)
            {
                // Details and employee ids are both 3, and no pay lines or categories are added,
                // so Kim starts with nothing linked.
                db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails { Id = 3, EmployeeId = 3, PayFrequency = FrequencyOfPay.Weekly });
            }
            db.Save();
            return db;
        }

        /// <summary>The row of the list (from the Screens menu) opened on its screen.</summary>
        internal static GenericView Open(OpenCompanyFile file, UIViewType list, Func<object, bool> row, UIViewType screen)
        {
            // The list opens from the Screens menu, and its grid is polled until a row's bound
            // item matches.
            var rows = ScreenReachTests.FromScreensMenu(file, list);
            var grid = ViewFieldsTests.All(rows).OfType<DataGridView>().Single();
            WaitFor(() => grid.Rows.Cast<DataGridViewRow>().Any(r => row(r.DataBoundItem)));
            // The row is selected through its first visible cell, because the grid rejects an
            // invisible current cell; Single throws if several rows match.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => row(r.DataBoundItem)).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            // Open acts on the current row, and the screen named by the caller is returned.
            Press(rows, "Open");
            return View(file, screen);
        }

        [Fact]
        public void An_employees_payroll_details_are_entered_from_the_card_on_its_employee_with_a_line_of_each_category_chosen_and_reopened()
        {
            using (var file = new OpenCompanyFile())
            {
                WithKim(file, false);
                Press(Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Name == "Kim New", UIViewType.Card), "Payroll Details");
                var details = View(file, UIViewType.EmployeePayrollDetails);
                // The details open on the card's own employee, and the Employee field's text ends
                // with Kim's name.
                Assert.EndsWith("Kim New", ViewFieldsTests.Field(details, null, "Employee").Text);
                var record = (VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll.UIEmployeePayrollDetails)details.DataRecord;
                record.PayBasis = EmployeePayBasis.Hourly;
                record.HourlyRate = 25m;
                var category = (ComboBox)ViewFieldsTests.All(details).Single(c => c.Name == "PayrollCategory");
                // Each category is picked by its display text and added as a line, in the order
                // the test later compares.
                foreach (var name in new[] { "Base Hourly", "PAYG Withholding", "Superannuation Guarantee" })
                {
                    category.SelectedItem = category.Items.Cast<object>().Single(c => category.GetItemText(c) == name);
                    Press(details, "Add Category Line");
                }
                Press(details, "Record");
                // Record closes the screen, which is then disposed.
                Assert.True(details.IsDisposed);

                file.Reopen();
                Assert.Equal(25m, Database(file).Table<EmployeePayrollDetails>().Single(d => d.EmployeeId == 3).HourlyRate);
                // A RecordingAlert keeps every question asked while the details are reopened and
                // closed.
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                Press(Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Name == "Kim New", UIViewType.Card), "Payroll Details");
                // Pending window messages are run before the reopened view is looked up.
                Application.DoEvents();
                var reopened = View(file, UIViewType.EmployeePayrollDetails);
                Assert.EndsWith("Kim New", ViewFieldsTests.Field(reopened, null, "Employee").Text);
                // All three added lines are listed again.
                Assert.Equal(3, reopened.Controls.OfType<DataGridView>().Single().Rows.Count);
                // Opened on the card's employee and closed unchanged, the details ask nothing.
                Press(reopened, "Close");
                Assert.True(reopened.IsDisposed);
                Assert.Empty(alert.Messages);
                var stored = Database(file).Table<EmployeePayrollDetails>().Single(d => d.EmployeeId == 3);
                Assert.Equal(25m, stored.HourlyRate);
                // Each standard pay line's category id is turned back into a name, and the names
                // must keep the order in which the lines were added.
                Assert.Equal(new[] { "Base Hourly", "PAYG Withholding", "Superannuation Guarantee" }, stored.StandardPay.Select(l => Database(file).FindAll<PayrollCategory>().Single(c => c.Id == l.PayrollCategoryId).Name));
            }
        }

        [Fact]
        public void An_employee_ticked_on_the_linked_employees_of_the_super_guarantee_is_paid_it()
        {
            using (var file = new OpenCompanyFile())
            {
                WithKim(file, true);
                var guarantee = Open(file, UIViewType.SuperannuationPayrollCategory, r => ((UISuperannuationPayrollCategorySummary)r).Description == "Superannuation Guarantee", UIViewType.SuperannuationPayrollCategoryDetail);
                Press(guarantee, "Linked Employees");
                var employees = View(file, UIViewType.LinkedEmployees);
                // Only the two Setup employees are ticked; Kim's details exist but link to
                // nothing.
                Assert.Equal(new[] { true, true, false }, Rows(employees).Cast<UILinkedEmployee>().Select(e => e.Selected));
                // Kim is ticked on the bound row itself, not through the grid.
                Rows(employees).Cast<UILinkedEmployee>().Single(e => e.EmployeeName == "Kim New").Selected = true;
                // The list is closed before Record is pressed on the category.
                employees.Close();
                Press(guarantee, "Record");

                file.Reopen();
                var guaranteeId = Database(file).FindAll<PayrollCategory>().Single(c => c.Name == "Superannuation Guarantee").Id;
                // Kim's stored category ids now include the guarantee.
                Assert.Contains(guaranteeId, Database(file).Table<EmployeePayrollDetails>().Single(d => d.EmployeeId == 3).PayrollCategoryIds);
            }
        }

        [Fact]
        public void An_employees_termination_details_kept_from_the_payroll_details_are_linked_to_them()
        {
            using (var file = new OpenCompanyFile())
            {
                WithKim(file, true);
                Press(Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Name == "Kim New", UIViewType.Card), "Payroll Details");
                var details = View(file, UIViewType.EmployeePayrollDetails);
                // The termination screen opens from the payroll details. OK returns to the
                // details, and only Record there saves both records.
                Press(details, "Termination Details");
                var termination = View(file, UIViewType.TerminationDetails);
                var record = (VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll.UITerminationDetails)termination.DataRecord;
                record.TerminationDate = PayRunTests.Payday;
                record.TerminationMethod = EmployeeTerminationMethod.Resigned;
                Press(termination, "OK");
                Press(details, "Record");

                file.Reopen();
                // The details record points to the stored termination record through
                // TerminationDetailsId.
                var id = Database(file).Table<EmployeePayrollDetails>().Single(d => d.EmployeeId == 3).TerminationDetailsId;
                var stored = Database(file).Table<TerminationDetails>().Single(t => t.Id == id);
                Assert.Equal(new object[] { PayRunTests.Payday, EmployeeTerminationMethod.Resigned }, new object[] { stored.TerminationDate, stored.TerminationMethod });
            }
        }
    }
}
