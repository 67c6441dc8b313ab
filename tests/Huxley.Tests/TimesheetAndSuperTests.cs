/*
 * Drives the payroll timesheet screen for one employee who is paid weekly by the hour. Employee
 * seeds the wage category, the card, the payroll details and an activity. Week opens the screen
 * for a seven-day span and reloads its rows. Save hands every row back to SaveChanges. A screen
 * shows stored state only after Week loads it again, so the tests call Week anew after each save
 * to read what was written.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Timesheet;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Timesheet;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class TimesheetAndSuperTests
    {
        /// <summary>
        /// A fixed Monday keeps the week boundaries the same whenever the tests run.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 11, 30);

        /// <summary>A weekly hourly employee (card 1) paid by the hour (category 1), and an activity.</summary>
        private static CompanyFileDatabase Employee(OpenCompanyFile file)
        {
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var db = ((UIContext)file.Context()).Database;
            // Category 1 is an hourly wage. The payroll details list it as the employee's only
            // standard pay line, which is what Hourly later looks up for card 1.
            db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Hourly", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Hourly });
            db.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, Name = "Jo Smith" });
            db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails
            {
                Id = 1, EmployeeId = 1, PayBasis = EmployeePayBasis.Hourly, PayFrequency = FrequencyOfPay.Weekly,
                StandardPay = new[] { (IEmployeePayrollDetailsLineBase)new EmployeePayrollDetailsLine { Id = 1, PayrollCategoryId = 1 } }.ToList(),
            });
            db.Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "Consulting", Rate = 90 });
            db.Save();
            return db;
        }

        /// <summary>The timesheet screen of employee 1 as the pay run opens it, showing the week from start.</summary>
        private static TimesheetEntryController Week(OpenCompanyFile file, DateTime start)
        {
            // The EntityInfo carries the summary type, employee 1 and the start day. StartDate and
            // EndDate are then set to span seven days, start plus six, and ResetData reloads the
            // rows for that span.
            var screen = file.Open<TimesheetEntryController>(UIViewType.PayrollTimesheet, new EntityInfo(typeof(UIPayrollTimesheetSummary), null, EditMode.Edit, 1, start));
            screen.StartDate = start;
            screen.EndDate = start.AddDays(6);
            screen.ResetData();
            return screen;
        }

        private static UIPayrollCategoriesLookup Hourly(OpenCompanyFile file) =>
            new UIPayrollCategoriesLookup(file.Context().CreateService<IPresentationLookupService>().GetHourlyWagesPayrollCategoryLookupByEmployeeCard(1).Single());

        /// <summary>
        /// All rows of the screen are passed to SaveChanges, not just new ones.
        /// </summary>
        private static void Save(TimesheetEntryController screen) => screen.SaveChanges(screen.TimesheetRowList.Cast<IUIObject>().ToList());

        [Fact]
        public void Hours_entered_on_the_timesheet_are_shown_again_after_reopening_and_are_read_by_the_pay_run()
        {
            using (var file = new OpenCompanyFile())
            {
                Employee(file);
                var week = Week(file, Monday);
                // One plain row has 8 hours on day 1. One activity row has 2 hours on day 3. Each
                // row sets the day's dirty flag and IsDirty along with its hours.
                week.TimesheetRowList.Add(new UITimesheetRow { PayrollCategory = Hourly(file), Day1 = 8, IsDay1Dirty = true, IsDirty = true });
                var activity = new UIActivity(file.Context().CreateService<VALNEVIK.Huxley.API.Services.TimeBilling.IActivityService>().GetItemById(1));
                week.TimesheetRowList.Add(new UITimesheetRow { PayrollCategory = Hourly(file), Activity = activity, Day3 = 2, IsDay3Dirty = true, IsDirty = true });
                Save(week);

                file.Reopen();

                var rows = Week(file, Monday).TimesheetRowList;
                Assert.Equal(2, rows.Count);
                // After reopening, the two rows are told apart by whether they carry an activity.
                Assert.Equal(8m, rows.Single(r => r.Activity == null).Day1);
                Assert.Equal("Consulting", rows.Single(r => r.Activity != null).Activity.BusinessObject.Name);
                Assert.Equal(2m, rows.Single(r => r.Activity != null).Day3);
                // Saving the activity row also stored an activity slip, with provider card 1 and
                // the same 2 units.
                var slip = ((UIContext)file.Context()).Database.Table<ActivitySlip>().Single();
                Assert.Equal(1, slip.ProviderCardId);
                Assert.Equal(2m, slip.UnitCount);

                // The pay run parameters select weekly employees over the same seven days as the
                // timesheet.
                var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
                parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
                parameters.Filter.PaymentFrequency = EmployeePaymentFrequency.Weekly;
                parameters.PayPeriodStart = Monday;
                parameters.PayPeriodEnd = Monday.AddDays(6);
                var payRun = new PayRunContext(file.Context());
                payRun.GetContainerObject();
                payRun.LoadTimeSheets(parameters);
                // 10 hours is the 8 plain hours plus the 2 activity hours, so the pay run counts
                // hours from both rows.
                Assert.Equal(10m, payRun.GetContainerObject().PayrollTimesheetSummaries.Single().Lines.Sum(l => l.Hours));
            }
        }

        [Fact]
        public void Timesheet_rules_refuse_hours_without_a_category_copy_the_previous_week_and_delete_cleared_hours_and_lines()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Employee(file);
                var week = Week(file, Monday);
                // This row has hours but no PayrollCategory. The save must be refused, and the
                // empty table shows nothing was written.
                week.TimesheetRowList.Add(new UITimesheetRow { Day2 = 5, IsDay2Dirty = true, IsDirty = true });
                var refused = Assert.Throws<HuxleyUIValidationException>(() => Save(week));
                Assert.Contains("needs a payroll category", refused.Message);
                Assert.Empty(db.Table<TimesheetEntry>());

                // A fresh Week drops the refused row before a valid one is added.
                week = Week(file, Monday);
                week.TimesheetRowList.Add(new UITimesheetRow { PayrollCategory = Hourly(file), Day2 = 5, IsDay2Dirty = true, IsDirty = true });
                Save(week);

                var next = Week(file, Monday.AddDays(7));
                // CopyFromPrevious returns 1, the number of rows copied. The copied day keeps its
                // 5 hours but has no Day2Id, so it is not tied to last week's stored entry. Saving
                // it therefore adds a second entry, one day after each Monday.
                Assert.Equal(1, next.CopyFromPrevious());
                Assert.Equal(5m, next.TimesheetRowList.Single().Day2);
                Assert.Null(next.TimesheetRowList.Single().Day2Id);
                Save(next);
                Assert.Equal(new[] { Monday.AddDays(1), Monday.AddDays(8) }, db.Table<TimesheetEntry>().Select(t => t.Date).OrderBy(d => d));

                next = Week(file, Monday.AddDays(7));
                var row = next.TimesheetRowList.Single();
                // Setting the day to 0 and marking it dirty deletes that day's stored entry. Only
                // the first week's entry remains.
                row.Day2 = 0;
                row.IsDay2Dirty = true;
                Save(next);
                Assert.Equal(Monday.AddDays(1), db.Table<TimesheetEntry>().Single().Date);

                week = Week(file, Monday);
                // DeleteLine removes the row's stored entries at once, without a Save.
                week.DeleteLine(week.TimesheetRowList.Single());
                Assert.Empty(db.Table<TimesheetEntry>());
            }
        }
    }
}
