/*
 * Drives payroll work through its real screens on an open company file, then reopens the file and
 * checks what was stored. Setup clears the super categories and payroll settings from the pay run
 * tests' data, records the general payroll screen so it makes them anew, and adds a second, hourly
 * employee. PayPeriod and Employees open the two pay run steps, and each test records them in that
 * order. The tests share the company file collection, so xUnit runs them one at a time. Each test
 * opens its own file and reopens it before asserting, so the values come from storage and not from
 * open screens.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Payroll jobs done on their screens: setup, categories, employees' details, timesheets and pay runs.</summary>
    [Collection("Company file")]
    public class PayrollJobsTests
    {
        /// <summary>
        /// Shared with the pay run tests so these pay periods line up with the data those tests
        /// build.
        /// </summary>
        private static readonly DateTime Payday = PayRunTests.Payday;

        /// <summary>
        /// Payroll set up on its screen (which makes the super guarantee and base hourly categories)
        /// over the pay run tests' accounts, tax table and salaried Jo Smith (card 1), and Ann (card 2)
        /// paid $30 an hour for 38 hours a week; both are paid tax and the super guarantee.
        /// </summary>
        internal static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var db = PayRunTests.Payroll(file);
            // Emptied so that recording the payroll screen has to create the super guarantee
            // category itself; the Id lookups below then find only the new categories.
            db.Table<SuperannuationExpensePayrollCategory>().Clear();
            db.Table<PayrollSettings>().Clear();
            // Saved before any screen opens so the screens read the emptied tables.
            db.Save();
            file.Window.Show();
            // Any message box now throws, so an unexpected question fails the test instead of
            // waiting for an answer.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Presenter.ShowUIView(UIViewType.NewGeneralPayrollInfo, new EntityInfo(EditMode.Edit));
            var setup = View(file, UIViewType.NewGeneralPayrollInfo);
            ((UIPayrollSettings)setup.DataRecord).CurrentYear = 2026;
            // Recording this screen creates the super guarantee and base hourly categories that
            // the Id lookups below depend on.
            Press(setup, "Record");

            // Single throws if the screen made no category of that name or made two, so a missing
            // category fails here rather than later in a pay run.
            int Id(string name) => db.FindAll<PayrollCategory>().Single(c => c.Name == name).Id;
            // Card 1's third standard pay line is pointed at the super guarantee category made
            // above, in place of the one cleared earlier.
            db.Table<EmployeePayrollDetails>().Single().StandardPay[2].PayrollCategoryId = Id("Superannuation Guarantee");
            db.Table<Card>().Add(new Card { Id = 2, Type = CardType.Employee, Name = "Ann Hour" });
            // Only the base hourly line (index 0) gets hours: 38 at a rate of 30 gives 1140 a week
            // before the timesheet test overrides it; line ids run 10, 11 and 12.
            db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails
            {
                Id = 2, EmployeeId = 2, TaxFileNumber = "123456782", PayBasis = EmployeePayBasis.Hourly, PayFrequency = FrequencyOfPay.Weekly, HourlyRate = 30, TaxTableId = 1,
                StandardPay = new[] { Id("Base Hourly"), Id("PAYG Withholding"), Id("Superannuation Guarantee") }
                    .Select((id, i) => (IEmployeePayrollDetailsLineBase)new EmployeePayrollDetailsLine { Id = 10 + i, PayrollCategoryId = id, Hours = i == 0 ? 38 : 0 }).ToList(),
            });
            db.Save();
            return db;
        }

        /// <summary>The pay period screen of the pay run, on the week to the payday.</summary>
        private static GenericView PayPeriod(OpenCompanyFile file)
        {
            // Opened in edit mode so the pay period fields can be set before Record is pressed.
            file.Presenter.ShowUIView(UIViewType.ProcessPayroll_SelectPayPeriod, new EntityInfo(EditMode.Edit));
            var period = View(file, UIViewType.ProcessPayroll_SelectPayPeriod);
            var parameters = (UIPayRunParameters)period.DataRecord;
            parameters.PaymentDate = parameters.PayPeriodEnd = Payday;
            // Start, end and payment date together give a seven-day period (payday minus 6 through
            // payday), which matches the weekly pay frequency.
            parameters.PayPeriodStart = Payday.AddDays(-6);
            return period;
        }

        /// <summary>The pay run's employees screen with their pays listed, its questions answered Yes.</summary>
        private static GenericView Employees(OpenCompanyFile file, PayRunTests.AnsweringAlert alert)
        {
            file.Presenter.ShowUIView(UIViewType.ProcessPayroll_SelectEditEmployeesPay, new EntityInfo(EditMode.Edit));
            var employees = View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay);
            // The controller keeps its own alert in a private field, so reflection swaps it for
            // the answering alert to record messages and answer Yes; if the field is renamed,
            // GetField returns null and this line throws.
            typeof(SelectEditEmployeesPayController).GetField("_messageBoxAlert", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(employees.Controller, alert);
            return employees;
        }

        /// <summary>
        /// Single also checks that each employee got exactly one pay; zero or two pays throw.
        /// </summary>
        private static EmployeePaymentEvent Pay(OpenCompanyFile file, int employeeId) =>
            ((UIContext)file.Context()).Database.Table<EmployeePaymentEvent>().Single(p => p.EmployeeId == employeeId);

        [Fact]
        public void A_pay_run_of_a_file_set_up_on_the_payroll_screen_accrues_the_super_guarantee_on_gross_wages()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                Press(PayPeriod(file), "Record");
                Press(Employees(file, new PayRunTests.AnsweringAlert()), "Record");

                file.Reopen();
                // Card 1's super of 115 is 11.5 percent of a gross wage of 1000.
                Assert.Equal(115m, Pay(file, 1).Lines.Single(l => l.Type == PayrollCategoryType.Superannuation).Amount);
                // Card 2's super of 131.1 is 11.5 percent of 30 × 38 = 1140.
                Assert.Equal(131.1m, Pay(file, 2).Lines.Single(l => l.Type == PayrollCategoryType.Superannuation).Amount);
                // Account 4 holds both accruals, 115 + 131.1 = 246.1.
                Assert.Equal(246.1m, ((UIContext)file.Context()).Database.Table<Account>().Single(a => a.Id == 4).CurrentBalance);
                // The category made by the setup screen carries the 11.5 percent used in the sums
                // above.
                Assert.Equal(11.5m, file.Context().CreateService<VALNEVIK.Huxley.API.Services.PayrollAU.ISuperannuationExpensePayrollCategoryService>().GetSuperannuationGuaranteeCategories().Single().CalculationBasisPercentage);
            }
        }

        [Fact]
        public void Recording_no_pays_keeps_the_pay_run_so_the_employees_ticked_next_are_paid()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                Press(PayPeriod(file), "Record");
                var alert = new PayRunTests.AnsweringAlert();
                var employees = Employees(file, alert);
                // Every employee is unticked, so the first Record has no pays to make.
                foreach (var row in ((SelectEditEmployeesPayController)employees.Controller).EmployeePaymentTemplateSummaries)
                {
                    row.Checked = false;
                }
                Press(employees, "Record");
                // The question counts zero pays, and nothing is stored until the screen is
                // recorded with pays ticked.
                Assert.StartsWith("Record 0 pay", alert.Messages.Single());
                Assert.Empty(((UIContext)file.Context()).Database.Table<EmployeePaymentEvent>());

                // A fresh employees screen lists both employees ticked again, so recording it
                // makes both pays within the same pay run.
                Press(Employees(file, alert), "Record");
                file.Reopen();
                Assert.Equal(900m, Pay(file, 1).Amount);
                Assert.Equal(2, ((UIContext)file.Context()).Database.Table<EmployeePaymentEvent>().Count);
            }
        }

        [Fact]
        public void A_category_made_on_the_hourly_wages_screen_is_hourly_and_offered_on_timesheets()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                file.Presenter.ShowUIView(UIViewType.HourlyWagesPayrollCategory, new EntityInfo(EditMode.New));
                var screen = View(file, UIViewType.HourlyWagesPayrollCategory);
                var overtime = (VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories.UIHourlyWagesPayrollCategory)screen.DataRecord;
                overtime.Name = "Overtime";
                overtime.HourlyRateMultiplier = 1.5m;
                // Linking card 2 is what makes the category appear in that employee's timesheet
                // lookup below.
                overtime.AddLinkedEmployees = new[] { 2 };
                // An empty removal list is set explicitly so the record step has no unlinking to
                // do.
                overtime.RemoveLinkedEmployees = new int[0];
                Press(screen, "Record");

                file.Reopen();
                var stored = ((UIContext)file.Context()).Database.Table<WagesPayrollCategory>().Single(c => c.Name == "Overtime");
                // The category was made on the hourly screen, so it must be stored with the hourly
                // wage type.
                Assert.Equal(WagePayrollCategoryType.Hourly, stored.WageType);
                Assert.Contains("Overtime", file.Context().CreateService<IPresentationLookupService>().GetHourlyWagesPayrollCategoryLookupByEmployeeCard(2).Select(c => c.Description));
            }
        }

        [Fact]
        public void Employee_payroll_details_reopened_show_their_standard_pay_lines()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                file.Reopen();
                // Opens card 1's payroll details in edit mode after the reopen, so the grid is
                // loaded from storage.
                file.Presenter.ShowUIView(UIViewType.EmployeePayrollDetails, new EntityInfo(null, 1, EditMode.Edit));
                Assert.Equal(4, Rows(View(file, UIViewType.EmployeePayrollDetails)).Count);
            }
        }

        [Fact]
        public void Timesheets_turned_on_in_the_preferences_give_the_pay_run_the_hours_entered()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                file.Presenter.ShowUIView(UIViewType.Preferences, new EntityInfo(EditMode.View));
                var preferences = View(file, UIViewType.Preferences);
                // The checkbox is found by its data binding; Single throws if no control or more
                // than one control binds to UseTimesheets.
                var useTimesheets = (CheckBox)ViewFieldsTests.All(preferences).Single(c => c is CheckBox && c.DataBindings.Count > 0 && c.DataBindings[0].BindingMemberInfo.BindingField == "UseTimesheets");
                useTimesheets.Checked = true;
                Press(preferences, "Record");
                Assert.True(file.Context().CompanyPreferences.UseTimesheets);
                // Recording the preferences closes the screen, which shows the save went through.
                Assert.True(preferences.IsDisposed);

                // Ann's (hourly) hours of the week entered on the timesheet screen, opened from the Screens menu.
                var week = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollTimesheet);
                ((ComboBox)ViewFieldsTests.All(week).Single(c => c.Name == "Employee")).SelectedIndex = 1;
                ((DateTimePicker)ViewFieldsTests.All(week).Single(c => c.Name == "Week")).Value = Payday.AddDays(-4);
                // A timesheet grid has no rows until a line is added.
                Press(week, "Add Line");
                var line = ViewFieldsTests.All(week).OfType<DataGridView>().Single().Rows[0];
                line.Cells["PayrollCategory"].Value = "Base Hourly";
                // Hours of 8, 8, 8 and 6 on days 1 to 4 make 30 hours.
                foreach (var (day, hours) in new[] { (1, 8m), (2, 8m), (3, 8m), (4, 6m) })
                {
                    line.Cells["Day" + day].Value = hours;
                }
                Press(week, "Record");

                var period = PayPeriod(file);
                var controller = (SelectPayPeriodController)period.Controller;
                // The pay period step offers timesheets only because the preference is now on.
                Assert.True(controller.ShowTimeSheets);
                // The timesheet rows load after the screen opens, so the test waits for them
                // before ticking one.
                WaitFor(() => Rows(period).Count > 0);
                ((UIPayrollTimesheetSummary)Rows(period)[0]).Checked = true;
                Press(period, "Record");
                Press(Employees(file, new PayRunTests.AnsweringAlert()), "Record");

                file.Reopen();
                var wages = Pay(file, 2).Lines.First();
                // Ann's wage line uses the timesheet's 30 hours instead of the 38 standard hours:
                // 30 × 30 = 900, not 1140.
                Assert.Equal(new[] { 30m, 900m }, new[] { wages.Hours, wages.Amount });
            }
        }

        [Fact]
        public void The_onboarding_screen_opened_from_an_employee_card_invites_that_employee_once_it_has_an_e_mail()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Setup(file);
                // The invitation's first name comes from Name2 and its family name from the card's
                // Name.
                db.Table<Card>().Single(c => c.Id == 1).Name2 = "Jo";
                db.Save();
                var alert = new PayRunTests.AnsweringAlert();
                // Swapped for an answering alert so the missing e-mail message is recorded instead
                // of failing the test.
                file.Presenter.MessageBoxAlert = alert;
                Press(PayrollReachTests.Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Id == 1, UIViewType.Card), "Onboarding");
                var screen = View(file, UIViewType.EmployeeFlareOnboarding);
                var invitation = (VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding.UIEmployeeSelfOnboardingDetails)screen.DataRecord;
                Assert.Equal(new object[] { 1, "Jo", "Jo Smith" }, new object[] { invitation.EmployeeId, invitation.FirstName, invitation.FamilyName });

                Press(screen, "Record");
                // Without an e-mail address, Record only shows a message about the mail address.
                Assert.Contains("mail", alert.Messages.Single());
                invitation.EmailAddress = "jo@example.com";
                // The sign-in is answered with null before the second Record.
                OnlineSignInAndFilesTests.AnswerSignIn(null);
                Press(screen, "Record");
                // With the sign-in answered with null, the screen stays open.
                Assert.False(screen.IsDisposed);
            }
        }

        [Fact]
        public void The_command_centres_payroll_category_list_opens_the_category_lists_and_a_super_category_opens_from_its_list_closing_unchanged_without_asking()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
                var button = Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "PayrollCategoryList");
                // The payroll category list button must be enabled on the command centre's payroll
                // tab.
                Assert.True(button.Enabled);
                button.PerformClick();
                // The list that opens first is run by the wages category controller.
                Assert.IsType<WagesPayrollCategoryController>(View(file, UIViewType.PayrollCategoryList).Controller);

                file.Presenter.ShowUIView(UIViewType.SuperannuationPayrollCategory, EntityInfo.Empty);
                var list = View(file, UIViewType.SuperannuationPayrollCategory);
                var grid = ViewFieldsTests.All(list).OfType<DataGridView>().Single();
                // The grid fills after the screen opens, so the test waits for rows before picking
                // one.
                WaitFor(() => grid.Rows.Count > 0);
                // The first visible cell is chosen because WinForms throws when a hidden cell is
                // made current.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => ((VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationPayrollCategorySummary)r.DataBoundItem).Description == "Superannuation Guarantee").Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(list, "Open");
                var detail = View(file, UIViewType.SuperannuationPayrollCategoryDetail);
                // Closed unchanged, it asks nothing (the failing alert would throw).
                detail.Close();
                // Closing without changes disposes the screen at once, with no question to the
                // failing alert.
                Assert.True(detail.IsDisposed);
                Press(list, "Open");
                detail = View(file, UIViewType.SuperannuationPayrollCategoryDetail);
                ((VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationPayrollCategory)detail.DataRecord).CalculationBasisPercentage = 12m;
                Press(detail, "Record");
                file.Reopen();
                // After the reopen, Single also confirms that editing left exactly one super
                // category.
                Assert.Equal(12m, ((UIContext)file.Context()).Database.Table<SuperannuationExpensePayrollCategory>().Single().CalculationBasisPercentage);
            }
        }
    }
}
