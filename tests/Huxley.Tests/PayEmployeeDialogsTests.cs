/*
 * Exercises the pay employee screen's job selection, banking details and leave tracking dialogs
 * against the one pay recorded by RecordedPay. Each test opens PayEmployeeController on that pay
 * and opens a dialog with an EntityInfo carrying the pay or one of its lines. It changes the
 * dialog, saves it and then the pay, reopens the file and reads the single stored
 * EmployeePaymentEvent back through Stored. The last test presses the real buttons of the shown
 * views instead of calling controllers, through Press and Buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using System.Windows.Forms;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>The older pay employee screen's dialogs, opened on a recorded pay or its line as its view opens them.</summary>
    [Collection("Company file")]
    public class PayEmployeeDialogsTests
    {
        /// <summary>A recorded pay of 1000 hourly wages (8 hours) less 100 tax, paid from a bank account to Jo Smith; jobs 2 (hidden) and 3.</summary>
        private static CompanyFileDatabase RecordedPay(OpenCompanyFile file)
        {
            // Accounts, categories, the card and the jobs are added and saved before the pay is
            // inserted, because the pay's header and lines refer to them by Id.
            var db = ((UIContext)file.Context()).Database;
            db.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            db.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Wages" });
            db.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Liability, AccountNumber = "2300", Name = "PAYG Payable" });
            db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Hourly", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Hourly, LinkedAccountId = 2 });
            db.Table<TaxPayrollCategory>().Add(new TaxPayrollCategory { Id = 2, Name = "PAYG Withholding", Type = PayrollCategoryType.Tax, LinkedAccountId = 3 });
            db.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, Name = "Jo Smith" });
            // Job 1 is a header and job 2 is hidden, so by default only job 3, Bathroom, is
            // offered. The job tests below rely on this.
            db.Table<Job>().Add(new Job { Id = 1, Identifier = "100", Name = "Fit-out", IsHeader = true });
            db.Table<Job>().Add(new Job { Id = 2, Identifier = "120", Name = "Kitchen", IsVisible = false });
            db.Table<Job>().Add(new Job { Id = 3, Identifier = "110", Name = "Bathroom" });
            db.Save();
            // The hourly line is Lines[0] and the tax line is Lines[1]. The net pay is 1000 less
            // 100, the 900 that the banking dialog splits.
            var lines = new List<EmployeePayLine> { new EmployeePayHourlyWagesLine { HourlyWagesPayrollCategoryId = 1, Hours = 8, Amount = 1000 }, new EmployeePayTaxLine { PayrollCategoryId = 2, Type = PayrollCategoryType.Tax, Amount = 100 } };
            file.Context().CreateService<VALNEVIK.Huxley.API.Services.PayrollAU.IEmployeePaymentEventService>().InsertItem(new EmployeePaymentEvent { EmployeeId = 1, AccountId = 1, PaymentDate = DateTime.Today, Lines = lines });
            return db;
        }

        private static PayEmployeeController Pay(OpenCompanyFile file)
        {
            // Opens the pay with Id 1 in edit mode; the tests expect this to be the pay that
            // RecordedPay inserted.
            return file.Open<PayEmployeeController>(UIViewType.PayEmployees, new EntityInfo(typeof(UIEmployeePaymentEvent), 1, EditMode.Edit));
        }

        private static EmployeePaymentEvent Stored(OpenCompanyFile file)
        {
            // Single throws unless exactly one pay is stored, so each read also checks that saving
            // made no second pay.
            return ((UIContext)file.Context()).Database.Table<EmployeePaymentEvent>().Single();
        }

        [Fact]
        public void A_line_of_a_recorded_pay_allocated_to_jobs_keeps_the_jobs_ticked_with_their_amounts()
        {
            using (var file = new OpenCompanyFile())
            {
                RecordedPay(file);
                var pay = Pay(file);
                // Opened on the hourly line with both trailing flags false. The header and the
                // hidden job are left out, so only Bathroom is listed.
                var jobs = file.Open<JobSelectionController>(UIViewType.PayEmployeeJobSelection, new EntityInfo(null, null, EditMode.Edit, pay.DataRecord.Lines[0], false, false));
                Assert.Equal(new[] { "Bathroom" }, jobs.DataList.Select(j => j.Name));
                jobs.DataList[0].Checked = true;
                jobs.DataList[0].Amount = 600;
                // Only the pay is saved, yet the tick and the 600 reach the store through the line
                // that the dialog was given.
                pay.SaveChanges(new IUIObject[] { pay.DataRecord });

                file.Reopen();
                Assert.Equal(new object[] { 3, 600m }, Stored(file).Lines[0].JobAllocationList.SelectMany(a => new object[] { a.JobId, a.Amount }));
                pay = Pay(file);
                // The same dialog opened with the first trailing flag true is read-only, and still
                // shows job 3 ticked with 600.
                jobs = file.Open<JobSelectionController>(UIViewType.PayEmployeeJobSelection, new EntityInfo(null, null, EditMode.Edit, pay.DataRecord.Lines[0], true, false));
                Assert.Equal(new object[] { true, 600m, true }, new object[] { jobs.DataList.Single().Checked, jobs.DataList.Single().Amount, jobs.IsReadOnly });
            }
        }

        [Fact]
        public void Hidden_jobs_are_offered_only_to_a_line_already_allocated_to_them_and_a_dialog_opened_without_a_line_lists_none()
        {
            using (var file = new OpenCompanyFile())
            {
                RecordedPay(file);
                // Given the pay record instead of a line, the dialog has nothing to allocate and
                // lists no jobs.
                var other = file.Open<JobSelectionController>(UIViewType.PayEmployeeJobSelection, new EntityInfo(null, null, EditMode.Edit, Pay(file).DataRecord));
                Assert.Empty(other.DataList);

                file.Reopen();
                var pay = Pay(file);
                // The allocation to hidden job 2 is added on the tax line in memory only. That is
                // enough for Kitchen to be offered, ticked, with its 100, while the dialog stays
                // editable and not in reversal mode.
                pay.DataRecord.Lines[1].JobAllocationList.Add(new EmployeePayJobAllocation { JobId = 2, Amount = 100 });
                var jobs = file.Open<JobSelectionController>(UIViewType.PayEmployeeJobSelection, new EntityInfo(null, null, EditMode.Edit, pay.DataRecord.Lines[1]));
                Assert.Equal(new[] { "Bathroom", "Kitchen" }, jobs.DataList.Select(j => j.Name));
                Assert.Equal(new object[] { false, false, true, 100m }, new object[] { jobs.IsReadOnly, jobs.InReversalMode, jobs.DataList[1].Checked, jobs.DataList[1].Amount });
            }
        }

        private static BankingDetailsController Banking(OpenCompanyFile file, PayEmployeeController pay)
        {
            // The split is rebuilt from the pay's stored allocations and handed to the dialog with
            // the pay's net amount, the employee Id and the employee name.
            var split = pay.SetEmployeePaymentEventAllocations(pay.CreateUiEmployeePaymentEventAllocations(pay.DataRecord.EmployeePaymentEventAllocations));
            var banking = file.Open<BankingDetailsController>(UIViewType.PayEmployeeBankingDetails, new EntityInfo(null, null, EditMode.Edit, split, new UIAmount(pay.DataRecord.Amount.Value), pay.DataRecord.Employee.Id, pay.DataRecord.EmployeeName, false));
            // The account count is set from the split before AfterContainerInitialized is set. The
            // tests change accounts and amounts only after both steps.
            banking.SetNumberOfAllocationAccounts();
            banking.AfterContainerInitialized = true;
            return banking;
        }

        [Fact]
        public void A_recorded_pay_split_across_two_bank_accounts_is_kept_on_the_pay_and_on_the_employee_card()
        {
            using (var file = new OpenCompanyFile())
            {
                RecordedPay(file);
                var pay = Pay(file);
                var banking = Banking(file, pay);
                // With two accounts, the first takes 40% of the 900 net pay, which is 360, and the
                // second takes the rest, 540.
                banking.CurrentNumberOfAllocationAccounts = NumberOfAllocationAccounts.Two;
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation1);
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation2);
                banking.UpdateAllocationParameters(banking.DataRecord.PaymentAllocation1, 40, AllocationType.Percentage);
                banking.DataRecord.PaymentAllocation1.BankingDetails.AccountNumber = "1234";
                banking.DataRecord.PaymentAllocation2.BankingDetails.AccountNumber = "5678";
                banking.DataRecord.PaymentAllocation1.BankingDetails.BankNumber = banking.DataRecord.PaymentAllocation2.BankingDetails.BankNumber = "062-000";
                Assert.Equal(new[] { 360m, 540m }, banking.GetCalculatedAmounts().Values);
                Assert.True(banking.PaymentAllocationsIsDirty());
                banking.SaveChanges(new IUIObject[] { banking.DataRecord });
                // After the dialog is saved, its accounts are copied to the employee card and then
                // onto the pay. The pay's own save is what stores them with the pay.
                banking.UpdateCardBankingDetails();
                pay.UpdateEmployeePaymentEventAllocations(banking.DataRecord);
                pay.SaveChanges(new IUIObject[] { pay.DataRecord });

                file.Reopen();
                Assert.Equal(new[] { "1234", "5678" }, Stored(file).EmployeePaymentEventAllocations.Values.Select(a => a.BankingDetails.AccountNumber));
                // The first allocation keeps its percentage, 40. The last stores 0, since it takes
                // whatever remains.
                Assert.Equal(new[] { 40m, 0m }, Stored(file).EmployeePaymentEventAllocations.Values.Select(a => a.AllocationAmount));
                var card = ((UIContext)file.Context()).Database.Table<Card>().Single();
                // The card is switched to electronic payment and holds both account numbers in
                // order.
                Assert.Equal(new object[] { PayMethod.Electronic, "1234", "5678" }, new object[] { card.PaymentMethod }.Concat(card.PayAllocations.Values.Select(a => a.BankingDetails.AccountNumber)));
                banking = Banking(file, Pay(file));
                Assert.Equal(NumberOfAllocationAccounts.Two, banking.CurrentNumberOfAllocationAccounts);
                Assert.Equal("5678", banking.DataRecord.PaymentAllocation2.BankingDetails.AccountNumber);
                // On reopening, the dialog rebuilds two accounts from the stored pay and starts
                // out not dirty.
                Assert.False(banking.PaymentAllocationsIsDirty());
            }
        }

        [Fact]
        public void Percentages_over_the_whole_pay_are_refused_and_a_fixed_amount_over_the_net_pay_leaves_the_last_account_nothing()
        {
            using (var file = new OpenCompanyFile())
            {
                RecordedPay(file);
                var banking = Banking(file, Pay(file));
                banking.CurrentNumberOfAllocationAccounts = NumberOfAllocationAccounts.Three;
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation1);
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation2);
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation3);
                // 60% plus 50% is more than the whole pay, so the total is invalid and saving
                // throws a validation exception.
                banking.UpdateAllocationParameters(banking.DataRecord.PaymentAllocation1, 60, AllocationType.Percentage);
                banking.UpdateAllocationParameters(banking.DataRecord.PaymentAllocation2, 50, AllocationType.Percentage);
                Assert.True(banking.IsTotalPercentageInvalid);
                Assert.Throws<HuxleyUIValidationException>(() => banking.SaveChanges(new IUIObject[] { banking.DataRecord }));

                // With the second account set to a fixed 1000, only the first is a percentage and
                // takes 60% of 900, which is 540. The fixed amount is held to the 360 left, and
                // the third account gets 0.
                banking.UpdateAllocationParameters(banking.DataRecord.PaymentAllocation2, 1000, AllocationType.Amount);
                Assert.False(banking.IsTotalPercentageInvalid);
                Assert.Equal(new[] { 540m, 360m, 0m }, banking.GetCalculatedAmounts().Values);
                // Updating the second account again sets it back to a 0 percentage.
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation2);
                Assert.Equal(new object[] { 0m, AllocationType.Percentage }, new object[] { banking.DataRecord.PaymentAllocation2.AllocationAmount, banking.DataRecord.PaymentAllocation2.AllocationType });
            }
        }

        [Fact]
        public void Leave_taken_on_an_hourly_line_of_a_recorded_pay_is_kept_on_the_pay_and_may_not_end_before_it_starts()
        {
            using (var file = new OpenCompanyFile())
            {
                RecordedPay(file);
                var pay = Pay(file);
                // The leave dialog gets the hourly line wrapped afresh from the line's business
                // object, and the pay record itself, which it keeps as SelectedEvent.
                var hourly = new UIEmployeePaymentEventHourlyWagesLine((IEmployeePaymentEventHourlyWagesLine)pay.DataRecord.Lines[0].BusinessObject);
                var leave = file.Open<LeaveTrackingInfoController>(UIViewType.PayEmployeeLeaveTrackingInfo, new EntityInfo(null, null, EditMode.Edit, pay.DataRecord, hourly, false));
                Assert.Same(pay.DataRecord, leave.SelectedEvent);
                leave.DataRecord.EntitlementPayrollCategoryId = 4;
                leave.DataRecord.StartDate = DateTime.Today;
                // An end date one day before the start is refused on save; ending on the start
                // date is accepted.
                leave.DataRecord.EndDate = DateTime.Today.AddDays(-1);
                Assert.Throws<HuxleyUIValidationException>(() => leave.SaveChanges(new IUIObject[] { leave.DataRecord }));
                leave.DataRecord.EndDate = DateTime.Today;
                leave.SaveChanges(new IUIObject[] { leave.DataRecord });
                // The dialog's save is followed by the pay's save, and the leave category and
                // dates are then found on the stored hourly line.
                pay.SaveChanges(new IUIObject[] { pay.DataRecord });

                file.Reopen();
                var line = (EmployeePayHourlyWagesLine)Stored(file).Lines[0];
                Assert.Equal(new object[] { 4, DateTime.Today, DateTime.Today }, new object[] { line.EntitlementPayrollCategoryId, line.StartDate, line.EndDate });
                // A controller opened on the tax line, Lines[1], with the flag true cannot find
                // its row, so GetDataObject throws with TransactionRowNotFound.
                var noLine = new LeaveTrackingInfoController();
                noLine.InitializeController(VALNEVIK.Huxley.App.UIContextFactory.ForController(file.Context(), noLine.GetType()), new EntityInfo(null, null, EditMode.Edit, Pay(file).DataRecord, Pay(file).DataRecord.Lines[1], true));
                Assert.Equal(ExceptionCodes.TransactionRowNotFound, Assert.Throws<HuxleyApplicationException>(() => noLine.GetDataObject()).ExceptionCode);
            }
        }
    
        private static void Press(OpenCompanyFile file, UIViewType viewType, string text)
        {
            // Finds the open view of the given type and clicks the one button with that text.
            // Single throws if no button matches or if several do.
            var view = (GenericView)file.Presenter.GetOpenFormOfType(viewType);
            Buttons(view).Single(b => b.Text == text).PerformClick();
        }

        private static IEnumerable<Button> Buttons(Control control)
        {
            // Searches the control tree depth first. A Button counts as found, and its own
            // children are not searched.
            return control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));
        }

        [Fact]
        public void The_pay_screen_opens_each_dialog_on_its_pay_or_its_line_chosen_and_records_what_they_changed()
        {
            using (var file = new OpenCompanyFile())
            {
                // Message boxes go to the alert from SaleEntryTests, and the main window is shown
                // before any view is opened.
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                RecordedPay(file);
                var pay = Pay(file);

                // Each button opens its dialog on the pay open in PayEmployees. Here the leave
                // dates are set to today and recorded.
                Press(file, UIViewType.PayEmployees, "Leave Tracking Info");
                var leave = (LeaveTrackingInfoController)((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.PayEmployeeLeaveTrackingInfo)).Controller;
                leave.DataRecord.StartDate = leave.DataRecord.EndDate = DateTime.Today;
                Press(file, UIViewType.PayEmployeeLeaveTrackingInfo, "Record");

                Press(file, UIViewType.PayEmployees, "Job Selection");
                var jobs = (JobSelectionController)((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.PayEmployeeJobSelection)).Controller;
                // The job dialog is left open and never recorded; the tick still reaches the
                // stored pay when the pay is recorded.
                jobs.DataList.Single().Checked = true;

                Press(file, UIViewType.PayEmployees, "Banking Details");
                var banking = (BankingDetailsController)((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.PayEmployeeBankingDetails)).Controller;
                banking.UpdateThisPaymentAllocation(banking.DataRecord.PaymentAllocation1);
                banking.DataRecord.PaymentAllocation1.BankingDetails.AccountNumber = "1234";
                Press(file, UIViewType.PayEmployeeBankingDetails, "Record");
                // Recording the banking dialog closes it.
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.PayEmployeeBankingDetails));
                Press(file, UIViewType.PayEmployees, "Record");

                file.Reopen();
                var stored = Stored(file);
                // One read checks all three dialogs: the leave end date on the hourly line, job 3
                // on that line, and account 1234 on the allocation keyed 1.
                Assert.Equal(new object[] { DateTime.Today, 3, "1234" }, new object[] { ((EmployeePayHourlyWagesLine)stored.Lines[0]).EndDate, stored.Lines[0].JobAllocationList.Single().JobId, stored.EmployeePaymentEventAllocations[1].BankingDetails.AccountNumber });
            }
        }
    }
}
