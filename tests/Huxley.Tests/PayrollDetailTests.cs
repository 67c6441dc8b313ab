/*
 * Tests payroll detail screens that sit around a pay: linking pay categories to an employee,
 * listing super payment batches, choosing the entitlement for leave, allocating a deduction to
 * jobs, onboarding invitations, and splitting a net pay across bank accounts. Payroll builds a
 * file with one weekly salaried employee whose standard pay holds salary and tax, plus a deduction
 * not linked to them. ReferenceData starts a weekly pay run ending on payday and returns its
 * reference data, which several screens take in their entity info. Controllers are opened through
 * the presenter or built directly. Results are read back from the passed-in lines and templates or
 * from the reopened file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.Controllers.FlareOnboarding;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class PayrollDetailTests
    {
        /// <summary>Answers Yes to every question and keeps what it was asked.</summary>
        private sealed class AnsweringAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

            public DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK, string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Answer(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Answer(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Answer(message);

            public DialogResult ShowErrorMessage(string message) => Answer(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Answer(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Answer(message);

            private DialogResult Answer(string message)
            {
                Messages.Add(message);
                return DialogResult.Yes;
            }
        }

        private static readonly DateTime Payday = new DateTime(2025, 7, 4);

        /// <summary>A payroll file with one weekly salaried employee paid by salary and tax, and a deduction not linked to the employee.</summary>
        private static CompanyFileDatabase Payroll(OpenCompanyFile file)
        {
            var db = ((UIContext)file.Context()).Database;
            db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Salary", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Salary });
            db.Table<TaxPayrollCategory>().Add(new TaxPayrollCategory { Id = 2, Name = "PAYG Withholding", Type = PayrollCategoryType.Tax });
            db.Table<DeductionPayrollCategory>().Add(new DeductionPayrollCategory { Id = 3, Name = "Union Fees", Type = PayrollCategoryType.Deduction });
            db.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, Name = "Jo Smith" });
            db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails
            {
                Id = 1, EmployeeId = 1, TaxFileNumber = "123456782", PayBasis = EmployeePayBasis.Salary, PayFrequency = FrequencyOfPay.Weekly, AnnualSalary = 52000, HoursInWeeklyPayPeriod = 38,
                StandardPay = new[] { 1, 2 }.Select(id => (IEmployeePayrollDetailsLineBase)new EmployeePayrollDetailsLine { Id = id, PayrollCategoryId = id }).ToList(),
            });
            // Sets the current payroll year, which the pay runs started by these tests use.
            db.Single<PayrollSettings>().CurrentYear = 2026;
            db.Save();
            return db;
        }

        private static IPayRunReferenceDataContainer ReferenceData(OpenCompanyFile file)
        {
            // The filter and leave-in-advance parts of the parameters are created separately,
            // because a new dynamic instance holds no nested objects.
            var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            parameters.LeaveInAdvance = ARLiveDynamicType<IPayRunLeaveInAdvance>.NewInstance();
            parameters.Filter.PaymentFrequency = EmployeePaymentFrequency.Weekly;
            parameters.PaymentDate = parameters.PayPeriodEnd = Payday;
            // A seven-day weekly period: from six days before payday through payday.
            parameters.PayPeriodStart = Payday.AddDays(-6);
            // Only starts the pay run and takes its reference data; no pay is recorded.
            return new PayRunContext(file.Context()).InitiatePayRun(parameters).ReferenceDataContainer;
        }

        [Fact]
        public void Categories_ticked_for_an_employee_in_a_pay_run_are_linked_to_the_employee_card_only_when_asked()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Payroll(file);
                // A system wages category that is added to the file and expected not to appear
                // among the categories offered.
                db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 4, Name = "FP: Unused AL - ULT", Type = PayrollCategoryType.Wages, IsSystem = true });
                db.Save();
                // Opens for employee 1 with categories 1 and 2 already ticked for the pay run,
                // using the pay run's reference data.
                var info = new EntityInfo(null, null, EditMode.Edit, 1, "Jo Smith", new List<int> { 1, 2 }, ReferenceData(file));

                var linked = file.Open<LinkedCategoriesController>(UIViewType.EmployeeSelectPayCategories, info);
                // Category 3 is read by its type; the system category 4 is absent, and the list
                // holds salary, deduction and tax in that order.
                Assert.Equal(new[] { "Base Salary", "Deduction", "PAYG Withholding" }, linked.PayrollCategories.Select(c => c.CategoryId == 3 ? c.Type : c.Description));
                // The salary category cannot be unticked here.
                Assert.True(linked.PayrollCategories.Single(c => c.CategoryId == 1).ReadOnly);
                linked.PayrollCategories.Single(c => c.CategoryId == 3).Checked = true;
                linked.SaveChanges();
                // Saving without SaveChangesToEmployeeCard leaves the employee's standard pay at
                // its two lines.
                Assert.Equal(2, db.Table<EmployeePayrollDetails>().Single().StandardPay.Count);

                linked.SaveChangesToEmployeeCard = true;
                // Only the newly ticked category 3 counts as added; categories already on the card
                // are not added again.
                Assert.Equal(new[] { 3 }, linked.GetAddedCategories().Select(c => c.CategoryId));
                linked.SaveChanges();
                file.Reopen();
                var details = ((UIContext)file.Context()).Database.Table<EmployeePayrollDetails>().Single();
                Assert.Equal(new[] { 1, 2, 3 }, details.StandardPay.Select(l => l.PayrollCategoryId));
                // The line added to the card records the deduction category's type as well as its
                // id.
                Assert.Equal(PayrollCategoryType.Deduction, details.StandardPay.Last().PayrollCategoryType);
            }
        }

        private static T Controller<T>(OpenCompanyFile file) where T : VALNEVIK.Huxley.UI.Controllers.Base.BaseController, new()
        {
            var controller = new T();
            // Builds a controller directly, with an empty entity info, outside the presenter, so
            // its properties can be set before any data is loaded.
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), EntityInfo.Empty);
            return controller;
        }

        [Fact]
        public void Super_payment_batches_kept_in_the_file_are_listed_newest_first_and_their_status_is_only_asked_for_when_signed_in()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = ((UIContext)file.Context()).Database;
                // One batch is complete and one is awaiting authorisation, a week apart.
                db.Table<BatchPayment>().Add(new BatchPayment { Id = 1, BatchPaymentId = Guid.NewGuid(), DateOccurred = Payday, EventIdentifier = "SUP000001", Amount = 540, Status = new BatchPaymentStatus { Description = "Completed", IsComplete = true } });
                db.Table<BatchPayment>().Add(new BatchPayment { Id = 2, BatchPaymentId = Guid.NewGuid(), DateOccurred = Payday.AddDays(7), EventIdentifier = "SUP000002", Amount = 600, Status = new BatchPaymentStatus { Description = "Pending authorisation" } });
                db.Save();
                file.Reopen();

                Assert.IsType<ManagePaymentsController>(file.Open<ManagePaymentsController>(UIViewType.ManagePayments, EntityInfo.Empty));
                var payments = Controller<ManagePaymentsController>(file);
                // Loads on the calling thread, so DataList is filled before the next assertion
                // reads it.
                payments.LoadDataOnBackgroundWorker = false;
                // Batches are listed newest first by date, so the later, pending batch comes
                // first.
                Assert.Equal(new[] { "SUP000002", "SUP000001" }, payments.DataList.Select(p => p.EventIdentifier));
                Assert.Equal("Pending authorisation", payments.DataList.First().Status);

                var request = ARLiveDynamicType<VALNEVIK.Huxley.API.ApplicationServices.Container.IManagePaymentsContainer>.NewInstance();
                // With no sign-in token stored, asking for batch status throws with the
                // missing-token code.
                var missingToken = Assert.Throws<HuxleyMPoweredServicesException>(() => payments.GetBatchPaymentStatus(request));
                Assert.Equal(ExceptionCodes.MSuperAuthenticationTokenMissing, missingToken.ExceptionCode);
                // Before that throw, the request was filled with the incomplete batch only; the
                // completed batch is not refreshed.
                Assert.Equal("SUP000002", ((BatchPayment)request.BatchPaymentIdsToRefresh.Single()).EventIdentifier);
            }
        }

        [Fact]
        public void Leave_paid_on_an_hourly_line_is_taken_from_the_linked_entitlement_chosen_for_it_within_dates_that_end_after_they_start()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Payroll(file);
                db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 5, Name = "Annual Leave Pay", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Hourly });
                // Entitlements 6 and 7 link to the hourly leave category 5; entitlement 8 links to
                // nothing.
                db.Table<EntitlementPayrollCategory>().Add(new EntitlementPayrollCategory { Id = 6, Name = "Annual Leave Accrual", Type = PayrollCategoryType.Entitlements, LinkedWagesCategoryIds = new List<int> { 5 } });
                db.Table<EntitlementPayrollCategory>().Add(new EntitlementPayrollCategory { Id = 7, Name = "Long Service Leave", Type = PayrollCategoryType.Entitlements, LinkedWagesCategoryIds = new List<int> { 5 } });
                db.Table<EntitlementPayrollCategory>().Add(new EntitlementPayrollCategory { Id = 8, Name = "Personal Leave Accrual", Type = PayrollCategoryType.Entitlements });
                var details = db.Table<EmployeePayrollDetails>().Single();
                details.StandardPay.AddRange(new[] { 5, 6, 7, 8 }.Select(id => (IEmployeePayrollDetailsLineBase)new EmployeePayrollDetailsLine { Id = id, PayrollCategoryId = id }));
                db.Save();
                // An 8-hour line on the leave pay category; the screen edits this object in place.
                var line = new EmployeePayHourlyWagesLine { PayrollCategoryId = 5, Type = PayrollCategoryType.Wages, Hours = 8 };
                var args = new LeaveTrackingInfoArgs(Payday.AddDays(-6), Payday, 1, "Jo Smith", ReferenceData(file));

                var leave = file.Open<LeaveTrackingInfoTemplateController>(UIViewType.LeaveTrackingInfo, new EntityInfo(null, null, EditMode.Edit, line, args));
                // Only entitlements linked to the line's category are offered, so entitlement 8 is
                // left out.
                Assert.Equal(new[] { "Annual Leave Accrual", "Long Service Leave" }, leave.EntitlementCategoriesList.Select(e => e.Value));
                // The first linked entitlement is chosen by default, and the dates default to the
                // pay period passed in the args.
                Assert.Equal(new object[] { "Annual Leave Pay", 6, Payday.AddDays(-6), Payday }, new object[] { leave.CategoryDescription, leave.DataRecord.TempCategory, leave.DataRecord.StartDate, leave.DataRecord.EndDate });
                leave.DataRecord.TempCategory = 7;
                // A start date after the end date fails validation, and nothing is saved.
                leave.DataRecord.StartDate = Payday.AddDays(1);
                Assert.Throws<HuxleyUIValidationException>(() => leave.SaveChanges(new IUIObject[] { leave.DataRecord }));
                leave.DataRecord.StartDate = Payday.AddDays(-1);
                leave.SaveChanges(new IUIObject[] { leave.DataRecord });
                // The chosen entitlement is written back onto the line passed in.
                Assert.Equal(7, line.EntitlementPayrollCategoryId);

                db.Table<EmployeePaymentEvent>().Add(new EmployeePaymentEvent { Id = 1, EmployeeId = 1, PaymentDate = DateTime.Today, Lines = new List<EmployeePayLine> { line } });
                db.Save();
                file.Reopen();
                // Balances come from the reference data of a new pay run after the line is stored
                // in a pay dated today.
                var balances = ReferenceData(file).EmployeePayrollDetailsEntitlementAccrual.Values.ToDictionary(b => b.EntitlementPayrollCategoryId, b => b.AsOfBalance);
                // The 8 hours come off entitlement 7 only, giving -8; entitlements 6 and 8 stay at
                // 0.
                Assert.Equal(new[] { 0m, -8m, 0m }, new[] { balances[6], balances[7], balances[8] });
            }
        }

        [Fact]
        public void Jobs_a_deduction_of_a_pay_is_allocated_to_are_ticked_with_the_amounts_as_entered_and_what_is_left_unallocated()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = ((UIContext)file.Context()).Database;
                db.Table<Job>().Add(new Job { Id = 1, Identifier = "100", Name = "Fit-out", IsHeader = true });
                db.Table<Job>().Add(new Job { Id = 2, Identifier = "120", Name = "Kitchen" });
                // Bathroom and Laundry are hidden; Fit-out is a header.
                db.Table<Job>().Add(new Job { Id = 3, Identifier = "110", Name = "Bathroom", IsVisible = false });
                db.Table<Job>().Add(new Job { Id = 4, Identifier = "130", Name = "Laundry", IsVisible = false });
                db.Save();
                var line = new EmployeePayDeductionLine { PayrollCategoryId = 3, Type = PayrollCategoryType.Deduction, Amount = -100 };
                // 60 of the -100 deduction is already allocated to the hidden Bathroom job.
                line.JobAllocationList.Add(new EmployeePayJobAllocation { JobId = 3, Amount = -60 });

                var jobs = file.Open<JobSelectionController>(UIViewType.PayrollJobAllocationForm, new EntityInfo(typeof(IEmployeePaymentTemplateFinancialLine), null, EditMode.Edit, line));
                // The list holds the visible non-header job plus the hidden job already allocated,
                // ordered by identifier (110 before 120); the header and the unallocated hidden
                // job are left out.
                Assert.Equal(new[] { "Bathroom", "Kitchen" }, jobs.DataList.Select(j => j.Name));
                // Amounts are shown as positive: the -60 allocation appears as 60, ticked.
                Assert.Equal(new object[] { true, 60m, false }, new object[] { jobs.DataList[0].Checked, jobs.DataList[0].Amount, jobs.DataList[1].Checked });
                // What is left unallocated is 100 - 60 = 40; entering 30 on Kitchen leaves 40 - 30
                // = 10.
                Assert.Equal(40m, jobs.UnallocatedAmount);
                jobs.DataList[1].Amount = 30;
                Assert.Equal(10m, jobs.UnallocatedAmount);
            }
        }

        [Fact]
        public void An_onboarding_invitation_needs_the_employees_name_and_email_and_is_not_sent_without_an_online_sign_in()
        {
            using (var file = new OpenCompanyFile())
            {
                // Signs out of the online account first, so no invitation can be sent.
                OnlineSignInAndFilesTests.SignOut();
                var invite = file.Open<EmployeeSelfOnboardingController>(UIViewType.EmployeeFlareOnboarding, new EntityInfo(EditMode.New));
                invite.InitializeEmploymentBasis();
                invite.InitializeEmploymentCategory();
                // The employment bases are offered in this order.
                Assert.Equal(new[] { StpEmploymentBasis.Casual, StpEmploymentBasis.FullTime, StpEmploymentBasis.NoneSelected, StpEmploymentBasis.SeasonalWorker, StpEmploymentBasis.JobKeeper }, invite.GetEmploymentBasis().Select(b => b.Key).ToArray());
                // A new invitation without a name and email fails validation.
                Assert.NotEqual(ValidationState.Valid, invite.Validate());

                invite.DataRecord.FirstName = "Sam";
                invite.DataRecord.FamilyName = "Lee";
                invite.DataRecord.EmailAddress = "sam@example.com";
                invite.DataRecord.InvitationEmployeeEnabled = invite.DataRecord.IsBenefitEnabled = true;
                Assert.Equal(ValidationState.Valid, invite.Validate());
                var container = ARLiveDynamicType<VALNEVIK.Huxley.ApplicationServices.Container.API.IEmployeeSelfOnboardingContainer>.NewInstance();
                invite.BuildOnboardingContainer(container);
                // With no basis chosen, the container carries Casual, the first basis offered,
                // along with the standard employee category.
                Assert.Equal(new object[] { "Sam", "Lee", "sam@example.com", "Casual", EmploymentCategory.StandardEmployee, false }, new object[] { container.FirstName, container.FamilyName, container.EmailAddress, container.EmploymentBasis, container.EmploymentCategory, container.IsBenefitEnabled });
                // Signed out, the invitation is not sent and no id comes back.
                Assert.Equal((false, (int?)null), invite.SendInvitation());
            }
        }

        [Fact]
        public void A_pay_split_across_bank_accounts_gives_the_last_account_what_is_left_refuses_a_wrong_bsb_and_is_kept_on_the_employee_card_when_asked()
        {
            using (var file = new OpenCompanyFile())
            {
                Payroll(file);
                // Wages of 1000 less tax of 100 leave a net pay of 900 to allocate.
                var template = new EmployeePaymentTemplate { EmployeeId = 1, Lines = { new EmployeePayLine { PayrollCategoryId = 1, Type = PayrollCategoryType.Wages, Amount = 1000 }, new EmployeePayTaxLine { PayrollCategoryId = 2, Type = PayrollCategoryType.Tax, Amount = 100 } } };
                var info = new EntityInfo(typeof(IEmployeePaymentTemplate), null, EditMode.Edit, template);
                // Opening through the presenter only checks that the screen opens; the rest of the
                // test drives a controller built directly with the scripted alert.
                Assert.NotNull(file.Open<BankingDetailsTemplateController>(UIViewType.PayEmployeeTemplateProperties, info));
                var alert = new AnsweringAlert();
                var banking = new BankingDetailsTemplateController(alert, null);
                banking.InitializeController(UIContextFactory.ForController(file.Context(), banking.GetType()), info);
                // Feeding the data record back in computes the allocation from the template.
                banking.InvokeInjectDataRecord(banking.DataRecord);
                // A single account takes 100 of the pay, which works out to the whole net 900.
                Assert.Equal(new object[] { 1, 100m, 900m }, new object[] { banking.DataRecord.NumberOfAllocationAccounts, banking.DataRecord.PaymentAllocation1.AllocationAmount, banking.DataRecord.PaymentAllocation1.CalculatedAmount });

                banking.DataRecord.NumberOfAllocationAccounts = 2;
                banking.DataRecord.PaymentAllocation1.AllocationAmount = 40;
                // With two accounts and 40 on the first, the first gets 40% of 900 = 360, and the
                // last gets what is left, 900 - 360 = 540.
                Assert.Equal(new[] { 360m, 540m }, new[] { banking.DataRecord.PaymentAllocation1.CalculatedAmount, banking.DataRecord.PaymentAllocation2.CalculatedAmount });
                banking.DataRecord.PaymentAllocation1.BankNumber = "062-000";
                banking.DataRecord.PaymentAllocation1.AccountNumber = "1234";
                // A two-digit bank number on the second account fails validation, and the
                // template's allocations stay empty.
                banking.DataRecord.PaymentAllocation2.BankNumber = "12";
                banking.DataRecord.PaymentAllocation2.AccountNumber = "5678";
                Assert.Throws<HuxleyUIValidationException>(() => banking.SaveChanges(new IUIObject[] { banking.DataRecord }));
                Assert.Empty(template.EmployeePaymentTemplateAllocations);

                banking.DataRecord.PaymentAllocation2.BankNumber = "083-001";
                banking.SaveChanges(new IUIObject[] { banking.DataRecord });
                // The last account is stored with an amount of 0, since it takes whatever is left
                // after the others.
                Assert.Equal(new[] { 40m, 0m }, template.EmployeePaymentTemplateAllocations.Values.Select(a => a.AllocationAmount));
                file.Reopen();
                var card = ((UIContext)file.Context()).Database.Table<Card>().Single();
                // The answered Yes keeps the split on the employee card: the payment method
                // becomes electronic, with both account numbers in order.
                Assert.Equal(PayMethod.Electronic, card.PaymentMethod);
                Assert.Equal(new[] { "1234", "5678" }, card.PayAllocations.Values.Select(a => a.BankingDetails.AccountNumber));
            }
        }
    }
}
