/*
 * Exercises the payroll features end to end: building and recording pay runs, posting paycheques
 * and liability payments, reversing them, printing and emailing pay slips, and checking leave,
 * super and tax rules. Helpers set up a company file in one of two ways. Payroll writes a small
 * payroll setup straight into the database. Employees and PayWeek drive the real screens on a new
 * file. Tests then call the pay run context, controllers or views and reopen the file before
 * asserting, so that only what was saved is checked. AnsweringAlert stands in for message boxes so
 * that confirmations are answered without a user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using System.Windows.Forms;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class PayRunTests
    {
        /// <summary>Answers Yes to every question, or as the test needs, and keeps what it was asked.</summary>
        internal sealed class AnsweringAlert : IMessageBoxAlert
        {
            /// <summary>
            /// Optional callback that picks the reply for each message; when it is null every
            /// question is answered Yes.
            /// </summary>
            private readonly Func<string, DialogResult> _answer;

            public AnsweringAlert(Func<string, DialogResult> answer = null)
            {
                _answer = answer;
            }

            /// <summary>
            /// Every message shown, in order and as passed; tests read the first line of a
            /// confirmation from here.
            /// </summary>
            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// All the Show overloads and ShowErrorMessage go through Answer, so every kind of
            /// prompt is both recorded and answered the same way.
            /// </summary>
            public DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK, string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Answer(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Answer(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Answer(message);

            public DialogResult ShowErrorMessage(string message) => Answer(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Answer(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Answer(message);

            private DialogResult Answer(string message)
            {
                // The message is recorded before answering, so Messages also holds prompts whose
                // answer was No.
                Messages.Add(message);
                // A null message is recorded as null but handed to the callback as an empty
                // string, so callbacks can call string methods without a null check.
                return _answer?.Invoke(message ?? "") ?? DialogResult.Yes;
            }
        }

        /// <summary>
        /// Every pay period in these tests ends, and is paid, on this day.
        /// </summary>
        internal static readonly DateTime Payday = new DateTime(2025, 7, 4);

        /// <summary>
        /// A payroll file: a payroll cheque account and linked accounts, salary, tax, 12% super over
        /// a $450 a month threshold and leave accruing at 7.6923% of hours, a tax table, and one
        /// weekly employee on $52,000 a year, 38 hours a week.
        /// </summary>
        internal static CompanyFileDatabase Payroll(OpenCompanyFile file, decimal salary = 52000, string taxFileNumber = "123456782")
        {
            // The helper writes to the database behind the open file's context, so it must run
            // before any screen of that file is opened.
            var db = ((UIContext)file.Context()).Database;
            // Accounts get ids 1 to 5 in this order: the asset pays are drawn from, wages expense,
            // tax liability, super expense and super liability.
            var accounts = new[] { AccountType.Asset, AccountType.Expense, AccountType.Liability, AccountType.Expense, AccountType.Liability };
            for (var i = 0; i < accounts.Length; i++)
            {
                db.Table<Account>().Add(new Account { Id = i + 1, AccountType = accounts[i], AccountNumber = "100" + i, Name = "Account " + (i + 1) });
            }
            // Each linked-account setting is paired by position with account id i + 1. A pay of
            // 1000 gross therefore ends as balances -900, 1000, 100, 120, 120 across ids 1 to 5.
            var linked = new[] { DefaultAccountSettingType.FlexibleAccountWithNameOption1, DefaultAccountSettingType.PayrollExpenseControlAccount, DefaultAccountSettingType.PayrollPayAsYouGoTaxPayableAccount, DefaultAccountSettingType.SuperannuationExpense, DefaultAccountSettingType.SuperannuationLiability };
            for (var i = 0; i < linked.Length; i++)
            {
                db.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = linked[i], AccountId = i + 1 });
            }
            // The electronic payments setting is linked to no account, so recorded pays show up
            // only under cheque payments on the payments screen.
            db.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccountElectronicPayments });
            db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Salary", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Salary });
            db.Table<TaxPayrollCategory>().Add(new TaxPayrollCategory { Id = 2, Name = "PAYG Withholding", Type = PayrollCategoryType.Tax });
            db.Table<SuperannuationExpensePayrollCategory>().Add(new SuperannuationExpensePayrollCategory { Id = 3, Name = "Superannuation Guarantee", Type = PayrollCategoryType.Superannuation, CalculationBasis = SuperannuationCalculationBasis.PercentageOfPayrollCategory, CalculationBasisPercentage = 12, Threshold = 450 });
            db.Table<EntitlementPayrollCategory>().Add(new EntitlementPayrollCategory { Id = 4, Name = "Annual Leave Accrual", Type = PayrollCategoryType.Entitlements, IsCalculationBasisPercentage = true, CalculationBasisPercentage = 7.6923m });
            // Tax table rows: earnings under 500 carry no coefficients; up to 2000 tax is 0.2 ×
            // earnings − 100. A 1000 week gives 0.2 × 1000 − 100 = 100.
            db.Table<TaxTable>().Add(new TaxTable { Id = 1, Description = "Tax Free Threshold", Lines = new List<TaxTableLine> { new TaxTableLine { EarningsLessThan = 500 }, new TaxTableLine { EarningsLessThan = 2000, CoefficientA = 0.2m, CoefficientB = 100 }, new TaxTableLine { EarningsLessThan = 99999, CoefficientA = 0.4m, CoefficientB = 500 } } });
            db.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, Name = "Jo Smith" });
            // The employee's standard pay has one line per category, ids 1 to 4, each pointing at
            // the category with the same id. A pay run starts from these lines.
            db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails
            {
                Id = 1, EmployeeId = 1, TaxFileNumber = taxFileNumber, PayBasis = EmployeePayBasis.Salary, PayFrequency = FrequencyOfPay.Weekly, AnnualSalary = salary, HoursInWeeklyPayPeriod = 38, TaxTableId = 1,
                StandardPay = new[] { 1, 2, 3, 4 }.Select(id => (IEmployeePayrollDetailsLineBase)new EmployeePayrollDetailsLine { Id = id, PayrollCategoryId = id }).ToList(),
            });
            // The payroll year is set so that entitlement accruals and carried-over hours in later
            // tests fall in the current year.
            db.Single<PayrollSettings>().CurrentYear = 2026;
            // Saved before returning, so tests that open screens or reopen the file see this
            // setup.
            db.Save();
            return db;
        }

        /// <summary>
        /// Builds the parameters the pay run context takes: one pay frequency, optional periods of
        /// leave in advance and standard pay, and a seven-day period ending on the payday.
        /// </summary>
        internal static IPayRunParameters Parameters(EmployeePaymentFrequency frequency, int leaveInAdvance = 0, int standardPeriods = 0)
        {
            // The parameter objects are made from interfaces. Filter and LeaveInAdvance must be
            // created before their members are set, or the assignments below would hit null.
            var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            parameters.LeaveInAdvance = ARLiveDynamicType<IPayRunLeaveInAdvance>.NewInstance();
            parameters.Filter.PaymentFrequency = frequency;
            parameters.LeaveInAdvance.LeaveInAdvancePeriod = leaveInAdvance;
            parameters.LeaveInAdvance.StandardPayPeriod = standardPeriods;
            // The payment date and the period end share one assignment, so the pay is paid on the
            // period's last day.
            parameters.PaymentDate = parameters.PayPeriodEnd = Payday;
            parameters.PayPeriodStart = Payday.AddDays(-6);
            return parameters;
        }

        /// <summary>
        /// A new context on each call, so it reflects only what the file has saved, which is how
        /// HasActivePayRun is checked after a run.
        /// </summary>
        private static PayRunContext PayRun(OpenCompanyFile file) => new PayRunContext(file.Context());

        /// <summary>
        /// Reads the balance the file currently holds for one account id from the Payroll setup.
        /// </summary>
        private static decimal Balance(OpenCompanyFile file, int accountId) => ((UIContext)file.Context()).Database.Table<Account>().Single(a => a.Id == accountId).CurrentBalance;

        [Fact]
        public void A_pay_run_started_on_the_pay_period_screen_is_recorded_as_a_paycheque_posted_to_the_accounts_and_shown_in_the_payments_summary()
        {
            using (var file = new OpenCompanyFile())
            {
                // The weekly employee earns 52000 / 52 = 1000 a week, which gives every amount
                // asserted below.
                Payroll(file);
                // The pay period screen's record takes the period dates; BuildPayRun then creates
                // the active pay run that later screens read.
                var period = file.Open<SelectPayPeriodController>(UIViewType.ProcessPayroll_SelectPayPeriod, new EntityInfo(EditMode.Edit));
                period.DataRecord.PaymentDate = period.DataRecord.PayPeriodEnd = Payday;
                period.DataRecord.PayPeriodStart = Payday.AddDays(-6);
                Assert.True(period.BuildPayRun());

                var processPayroll = file.Open<ProcessPayrollController>(UIViewType.ProcessPayroll, new EntityInfo(EditMode.Edit));
                Assert.True(processPayroll.HasActivePayrun);
                Assert.True(processPayroll.HasEmployeePaymentTemplate);

                // Reopening makes the employees screen load the pay run from the saved file and
                // not from memory.
                file.Reopen();
                var employees = file.Open<SelectEditEmployeesPayController>(UIViewType.ProcessPayroll_SelectEditEmployeesPay, new EntityInfo(EditMode.Edit));
                employees.BuildEmployeePaymentTemplateSummaries();
                // Net pay 900 = 1000 salary − 100 tax; super and leave accrual do not reduce it.
                Assert.Equal(900m, employees.TotalNetPay);
                Assert.Equal("1 employee selected", employees.NumberOfEmployeeSelected);

                // A second controller is built by hand so that the answering alert can be
                // injected; it says Yes to the confirmation that SaveChanges raises before
                // recording.
                var alert = new AnsweringAlert();
                var record = new SelectEditEmployeesPayController(alert, null);
                record.InitializeController(UIContextFactory.ForController(file.Context(), typeof(SelectEditEmployeesPayController)), new EntityInfo(EditMode.Edit));
                Assert.True(record.DataRecord.IncludeStandardPay);
                record.BuildEmployeePaymentTemplateSummaries();
                // SaveChanges returns null when the checked pays are recorded without error.
                Assert.Null(record.SaveChanges(record.CheckedEmployeePaymentTemplates.Cast<IUIObject>().ToList()));
                // Only the first line of the confirmation is compared, so whatever follows the
                // line break may change without failing the test.
                Assert.Equal("Record 1 pay?", alert.Messages.Single().Split('\n')[0].Trim());

                file.Reopen();
                var paycheque = (EmployeePaymentEvent)file.Context().CreateService<IEmployeePaymentEventService>().GetAllItems().Single();
                // Line amounts follow the standard pay order: salary 1000, tax 100, super 120 (12%
                // of 1000) and leave accrual 0, because leave accrues in hours.
                Assert.Equal(new[] { 1000m, 100m, 120m, 0m }, paycheque.Lines.Select(l => l.Amount));
                Assert.Equal(900m, paycheque.Amount);
                Assert.Equal("PAY000001", paycheque.EventId);
                // Account 1 pays out the net 900; wages expense takes 1000, tax liability 100, and
                // super expense and liability 120 each.
                Assert.Equal(new[] { -900m, 1000m, 100m, 120m, 120m }, Enumerable.Range(1, 5).Select(id => Balance(file, id)));
                // Recording the pays closes the pay run, so a fresh context reports none active.
                Assert.False(PayRun(file).HasActivePayRun);
                var payments = file.Open<ProcessPaymentsController>(UIViewType.ProcessPayroll_ProcessPayments, new EntityInfo(EditMode.Edit));
                // With no account linked for electronic payments, the one paycheque is counted as
                // a cheque payment and the electronic section stays hidden.
                Assert.Equal("1", payments.ChequePaymentsTotalCount);
                Assert.True(payments.ChequePaymentsVisible);
                Assert.False(payments.ElectronicPaymentsVisible);
                var leave = ((UIContext)file.Context()).Database.Table<EmployeePayrollCategoryRegisters>().Single(r => r.PayrollCategoryId == 4);
                // Accrued leave is 7.6923% of 38 hours = 2.923074, stored rounded to four places
                // as 2.9231.
                Assert.Equal(2.9231m, leave.MonthAmounts[6]);
            }
        }

        [Fact]
        public void The_pay_liabilities_screen_lists_what_recorded_pays_accrued_and_a_liability_paid_once_cannot_be_paid_again()
        {
            using (var file = new OpenCompanyFile())
            {
                Payroll(file);
                var context = PayRun(file);
                // Starts and records the weekly run directly through the context, without screens.
                // An empty result means no validation messages.
                context.StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                Assert.Empty(context.ExecutePayRun(context.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true));

                var screen = file.Open<PayLiabilitiesController>(UIViewType.PayrollLiabilities, new EntityInfo(EditMode.New));
                screen.LastSelectedLiabilityType = PayLiabilityType.Tax;
                screen.DataRecord.FromDate = Payday.AddDays(-30);
                screen.DataRecord.ToDate = Payday;
                // Lists tax liabilities accrued by pays dated between the from and to dates; the
                // one pay withheld 100.
                screen.FilterLiabilityInformation();
                var tax = screen.PayLiabilityInformation.Single();
                Assert.Equal(new object[] { "PAYG Withholding", 100m }, new object[] { tax.PayrollCategoryName, tax.Amount });
                // Pays the liability from account 1 on a later date; CheckedLiabilityAmounts
                // totals the checked rows, here the 100 of tax.
                screen.DataRecord.BusinessObject.AccountId = 1;
                screen.DataRecord.DateOccurred = Payday.AddDays(20);
                Assert.Equal(100m, screen.CheckedLiabilityAmounts);
                screen.SaveChanges(new IUIObject[] { screen.DataRecord });

                file.Reopen();
                var payment = file.Context().CreateService<IIntPayLiabilityEventService>().GetAllItems().Single();
                Assert.Equal(100m, payment.Lines.Single().Amount);
                // Account 1 falls from -900 to -1000 after the extra 100, and the tax liability,
                // account 3, returns to zero.
                Assert.Equal(new[] { -1000m, 0m }, new[] { 1, 3 }.Select(id => Balance(file, id)));
                var again = file.Open<PayLiabilitiesController>(UIViewType.PayrollLiabilities, new EntityInfo(EditMode.New));
                again.DataRecord.FromDate = Payday.AddDays(-30);
                again.DataRecord.ToDate = Payday;
                again.LastSelectedLiabilityType = PayLiabilityType.Tax;
                again.FilterLiabilityInformation();
                // Once the tax is paid nothing remains to list, and the list is null, not empty.
                Assert.Null(again.PayLiabilityInformation);
                again.LastSelectedLiabilityType = PayLiabilityType.Superannuation;
                again.FilterLiabilityInformation();
                // Paying tax leaves super untouched, so its 120 is still listed.
                Assert.Equal(120m, again.PayLiabilityInformation.Single().Amount);

                // A copy of the saved payment with its id and event id cleared is inserted as if
                // new, so that the service's check against paying the same liability twice is
                // reached.
                var twice = (PayLiability)((UIContext)file.Context()).Database.Copy((PayLiability)payment);
                twice.Id = 0;
                twice.EventId = null;
                // The service refuses the duplicate with a validation exception whose messages
                // name the category as already paid.
                var refused = Assert.Throws<HuxleyValidationException>(() => file.Context().CreateService<IIntPayLiabilityEventService>().InsertItem(twice));
                Assert.Contains(refused.ValidationResults, r => r.Message.Contains("PAYG Withholding") && r.Message.Contains("paid already"));
            }
        }

        /// <summary>
        /// Creates a controller and initializes it with an empty entity, which lets the list
        /// screens for pay slips and choice letters load their default lists.
        /// </summary>
        private static T Controller<T>(OpenCompanyFile file) where T : VALNEVIK.Huxley.UI.Controllers.Base.BaseController, new()
        {
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), EntityInfo.Empty);
            return controller;
        }

        [Fact]
        public void Pay_slips_of_recorded_pays_are_listed_to_print_until_printed_and_to_email_for_employees_who_get_them_by_email_and_super_choice_letters_by_employee()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Payroll(file);
                var details = db.Table<EmployeePayrollDetails>().Single();
                // Setting email delivery and an address puts this employee's slip on the email
                // list as well as the print list.
                details.PaySlipDelivery = PaySlipDeliveryOptions.Email;
                details.PaySlipEmail = "jo@example.com";
                db.Save();
                var context = PayRun(file);
                context.StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                context.ExecutePayRun(context.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true);
                // The advanced filters screen for pay slips must open on a new filter object and
                // return a controller.
                Assert.NotNull(file.Open<PrintPaySlipsAdvancedFiltersController>(UIViewType.PrintPaySlipsAdvancedFilters, new EntityInfo(null, null, EditMode.Edit, new UIPrintEmailPaySlipsFilter())));

                var print = Controller<PrintPaySlipsController>(file);
                // Loading in the foreground makes DataList filled when read, with no background
                // worker to wait for.
                print.LoadDataOnBackgroundWorker = false;
                var slip = print.DataList.Single();
                Assert.Equal(new object[] { "Jo Smith", 900m, "PAY000001" }, new object[] { slip.Payee, slip.Amount, slip.EventId });
                // Marks the listed slips as printed; after a reopen the print list no longer
                // includes them.
                print.SaveSelectedDocumentActions();

                file.Reopen();
                var again = Controller<PrintPaySlipsController>(file);
                again.LoadDataOnBackgroundWorker = false;
                // Printed slips drop off the print list, but the same pay stays on the email list
                // below.
                Assert.Empty(again.DataList);
                var email = Controller<EmailPaySlipsController>(file);
                email.LoadDataOnBackgroundWorker = false;
                Assert.Equal("jo@example.com", email.DataList.Single().EmailAddress);

                var choice = Controller<PrintSuperannuationChoiceController>(file);
                choice.LoadDataOnBackgroundWorker = false;
                Assert.Equal("Jo Smith", choice.DataList.Single().EmployeeName);
                // An identifier filter that matches no employee empties the choice letter list,
                // showing that the filter is applied when DataList is read.
                choice.PrintSuperChoiceFilter.Identifiers = "Z";
                Assert.Empty(choice.DataList);
            }
        }

        [Fact]
        public void A_recorded_paycheque_opens_with_its_employee_and_a_reversal_takes_its_posting_off()
        {
            using (var file = new OpenCompanyFile())
            {
                Payroll(file);
                var context = PayRun(file);
                context.StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                context.ExecutePayRun(context.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true);

                // Opens the saved paycheque, id 1, read-only through the screen's entity info.
                var cheque = file.Open<PayEmployeeController>(UIViewType.PayEmployees, new EntityInfo(typeof(UIEmployeePaymentEvent), 1, EditMode.Read));
                Assert.Equal(new object[] { "PAY000001", 900m, "Jo Smith" }, new object[] { cheque.DataRecord.EventId, cheque.DataRecord.Amount, cheque.DataRecord.EmployeeName });
                // While transactions can be changed the paycheque can be edited, so no reversal is
                // offered.
                Assert.False(cheque.CanReverse);
                var db = ((UIContext)file.Context()).Database;
                // Turning off changeable transactions is what makes Reverse available on a
                // paycheque opened afterwards.
                db.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().ChangeableTransactions = false;
                db.Save();
                var reversal = file.Open<PayEmployeeController>(UIViewType.PayEmployees, new EntityInfo(typeof(UIEmployeePaymentEvent), 1, EditMode.Read));
                Assert.True(reversal.CanReverse);
                // LoadReversal fills the record with the paycheque's amounts negated and a memo
                // starting with Reversal.
                reversal.LoadReversal();
                Assert.Equal(-900m, reversal.DataRecord.Amount);
                Assert.StartsWith("Reversal", reversal.DataRecord.Memo);
                reversal.SaveChanges(new IUIObject[] { reversal.DataRecord });

                file.Reopen();
                Assert.Equal(2, file.Context().CreateService<IEmployeePaymentEventService>().GetAllItems().Count());
                // The reversal posts the opposite of every line, bringing all five accounts back
                // to zero.
                Assert.Equal(new[] { 0m, 0m, 0m, 0m, 0m }, Enumerable.Range(1, 5).Select(id => Balance(file, id)));
            }
        }

        [Fact]
        public void Leave_taken_beyond_the_hours_carried_over_and_accrued_is_overused()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Payroll(file);
                // An hourly leave pay category with rate multiplier 1, added so that leave taken
                // can be paid in hours.
                db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 5, Name = "Annual Leave Pay", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Hourly, HourlyRateMultiplier = 1 });
                // Linking the leave pay to the accrual category makes hours paid under category 5
                // count as leave taken from category 4.
                db.Table<EntitlementPayrollCategory>().Single().LinkedWagesCategoryIds.Add(5);
                var details = db.Table<EmployeePayrollDetails>().Single();
                details.StandardPay.Add(new EmployeePayrollDetailsLine { Id = 5, PayrollCategoryId = 5, IsHourly = true });
                // Ten hours carried into this year form the opening leave balance.
                details.EntitlementAccruals.Add(new EmployeePayrollDetailsEntitlementAccrual { PayrollCategoryId = 4, PayrollYear = 2026, CarriedOverHours = 10 });
                db.Save();
                var context = PayRun(file);
                context.StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                var container = context.GetContainerObject();
                var pay = container.EmployeePaymentTemplates.Single();
                // Leave pay starts at zero in the run; only the hours set below count as leave
                // taken.
                Assert.Equal(0m, pay.Lines.Single(l => ((IEmployeePaymentTemplateLine)l).PayrollCategoryId == 5).Amount);

                pay.Lines.Single(l => ((IEmployeePaymentTemplateLine)l).PayrollCategoryId == 5).Hours = 12;
                // The calculator works on a new UnusedLeave each time, so the second check below
                // starts fresh and does not carry the first result.
                var leave = new UnusedLeaveCalc(new UnusedLeave(5, details.Id), container.ReferenceDataContainer);
                leave.CalculateUnusedLeave_ForFinancialAndHourlyLineAndWasNotUnderPayrollTaxCategory(pay, null, Payday);
                // Balance 10 carried + 2.9231 accrued − 12 taken = 0.9231 hours, still positive,
                // so leave is not overused.
                Assert.Equal(10m + 2.9231m - 12m, leave.SumBalance);
                Assert.False(leave.IsLeaveOverused);

                pay.Lines.Single(l => ((IEmployeePaymentTemplateLine)l).PayrollCategoryId == 5).Hours = 20;
                leave = new UnusedLeaveCalc(new UnusedLeave(5, details.Id), container.ReferenceDataContainer);
                leave.CalculateUnusedLeave_ForFinancialAndHourlyLineAndWasNotUnderPayrollTaxCategory(pay, null, Payday);
                // 20 hours taken gives 10 + 2.9231 − 20 = −7.0769, below zero, so leave is
                // overused.
                Assert.True(leave.IsLeaveOverused);
            }
        }

        [Fact]
        public void A_bank_account_verification_code_is_refused_by_the_clearing_house_which_sent_no_code()
        {
            using (var file = new OpenCompanyFile())
            {
                // The screen opens on the session of an online sign-in as Administrator.
                var verify = file.Open<VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive.VerifyBankAccountController>(UIViewType.VerifyBankAccount, new EntityInfo(null, null, EditMode.Edit, VALNEVIK.Huxley.Utilities.Online.OnlineServerFolder.SignIn("Administrator")));
                // With no code entered, VerifyCode returns false.
                Assert.False(verify.VerifyCode(e => true));
                verify.DataRecord.VerificationCode = "123456";
                Exception fault = null;
                // With a code, the call reaches the service, which raises an application
                // exception; the handler keeps it and returns true.
                var verified = verify.VerifyCode(e => { fault = e; return true; });
                Assert.Equal(ExceptionCodes.SU_VericationCodeNotRequested, ((HuxleyApplicationException)fault).ExceptionCode);
                // The call reports true even though it faulted, as the handler returned true.
                Assert.True(verified);
            }
        }

        [Fact]
        public void Tax_is_looked_up_in_the_tax_table_by_weekly_earnings_and_taken_at_the_top_rate_without_a_tax_file_number()
        {
            // A two-row table with weekly thresholds 500 and 2000; the rows list is filled through
            // the collection initializer.
            var table = new TaxTable { Lines = { new TaxTableLine { EarningsLessThan = 500 }, new TaxTableLine { EarningsLessThan = 2000, CoefficientA = 0.2m, CoefficientB = 100 } } };
            // 450 is under the first threshold, whose row has no coefficients, so the tax is 0.
            Assert.Equal(0m, PayCalculator.Tax(table, 450, 52));
            Assert.Equal(100m, PayCalculator.Tax(table, 1000, 52));
            // 2000 a fortnight is 1000 a week; 0.2 × 1000 − 100 = 100 a week, or 200 for the
            // fortnight, as asserted.
            Assert.Equal(200m, PayCalculator.Tax(table, 2000, 26));

            using (var file = new OpenCompanyFile())
            {
                // An empty tax file number makes the pay run warn and withhold tax at the top
                // rate.
                Payroll(file, taxFileNumber: "");
                var result = PayRun(file).StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                // The missing number is a warning, not an error, so the run still starts and its
                // pays can be read.
                Assert.Equal(Severity.Warning, result.ValidationResults.Single().Severity);
                var pay = (EmployeePaymentTemplate)PayRun(file).GetContainerObject().EmployeePaymentTemplates.Single();
                // Tax is 470 of the 1000 weekly salary, so the net pay is 1000 − 470 = 530.
                Assert.Equal(470m, pay.Lines.Single(l => l.Type == PayrollCategoryType.Tax).Amount);
                Assert.Equal(530m, PayCalculator.NetPay(pay.Lines));
            }
        }

        [Fact]
        public void A_pay_period_with_no_employees_is_refused_and_leave_in_advance_pays_and_accrues_each_period()
        {
            using (var file = new OpenCompanyFile())
            {
                Payroll(file);
                // The only employee is paid weekly, so a fortnightly run selects no one and is
                // refused with one error.
                var none = PayRun(file).StartPayRun(Parameters(EmployeePaymentFrequency.Fortnightly), null);
                Assert.Equal(Severity.Error, none.ValidationResults.Single().Severity);
                var partTime = Parameters(EmployeePaymentFrequency.Weekly);
                // The advanced filter controller edits the filter object of the same parameters,
                // so the employment basis chosen on screen is copied into the run.
                var filters = file.Open<PayRunAdvancedFilterController>(UIViewType.PayRunFilterDetails, new EntityInfo(typeof(IPayRunFilter), null, partTime.Filter));
                filters.DataRecord.EmploymentBasis = PayrollEmploymentType.PartTime;
                // The full-time employee does not match a part-time filter, so this run is refused
                // too.
                partTime.Filter.EmploymentBasis = filters.DataRecord.BusinessObject.EmploymentBasis;
                Assert.Equal(Severity.Error, PayRun(file).StartPayRun(partTime, null).ValidationResults.Single().Severity);
                // Resetting returns the employment basis to All, and none of the refused runs left
                // a pay run active.
                filters.ResetToDefaults();
                Assert.Equal(PayrollEmploymentType.All, filters.DataRecord.EmploymentBasis);
                Assert.False(PayRun(file).HasActivePayRun);

                // Two periods of leave in advance plus one standard period pay three weeks in one
                // pay.
                Assert.Empty(PayRun(file).StartPayRun(Parameters(EmployeePaymentFrequency.Weekly, 2, 1), null).ValidationResults);
                var pay = (EmployeePaymentTemplate)PayRun(file).GetContainerObject().EmployeePaymentTemplates.Single();
                // Three weeks give salary 3000, tax 300 and super 360, each three times the
                // single-week amounts.
                Assert.Equal(new[] { 3000m, 300m, 360m }, pay.Lines.Take(3).Select(l => l.Amount));
                // Accrual over 3 × 38 = 114 hours at 7.6923% = 8.769222, stored as 8.7692.
                Assert.Equal(8.7692m, pay.Lines.Single(l => l.Type == PayrollCategoryType.Entitlements).Hours);
            }
        }

        [Fact]
        public void Super_is_paid_only_once_the_month_s_wages_reach_the_threshold_and_a_category_without_an_account_stops_the_pay()
        {
            using (var file = new OpenCompanyFile())
            {
                // A salary of 15600 is 300 a week, under the 450 monthly threshold for the first
                // week only.
                var db = Payroll(file, salary: 15600);
                var context = PayRun(file);
                context.StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                var first = (EmployeePaymentTemplate)context.GetContainerObject().EmployeePaymentTemplates.Single();
                // After one week the month's wages are 300, below 450, so no super is paid.
                Assert.Equal(0m, first.Lines.Single(l => l.Type == PayrollCategoryType.Superannuation).Amount);
                Assert.Empty(context.ExecutePayRun(new[] { first }, DateTime.Now, null, Guid.Empty, true));

                context = PayRun(file);
                context.StartPayRun(Parameters(EmployeePaymentFrequency.Weekly), null);
                var second = (EmployeePaymentTemplate)context.GetContainerObject().EmployeePaymentTemplates.Single();
                // After two weeks the month's wages reach 600, over the threshold, so super is 12%
                // of this week's 300 = 36.
                Assert.Equal(36m, second.Lines.Single(l => l.Type == PayrollCategoryType.Superannuation).Amount);

                // Removing the super liability link leaves the super category without an account
                // to post to.
                db.Table<DefaultAccount>().Remove(db.Table<DefaultAccount>().Single(d => d.SettingType == DefaultAccountSettingType.SuperannuationLiability));
                var refused = context.ExecutePayRun(new[] { second }, DateTime.Now, null, Guid.Empty, true);
                Assert.Contains(refused, r => r.Severity == Severity.Error && r.Message.Contains("Superannuation Guarantee"));
                // The refused pay is not recorded: only the first week's paycheque exists, and the
                // pay run stays active.
                Assert.Single(file.Context().CreateService<IEmployeePaymentEventService>().GetAllItems());
                Assert.True(PayRun(file).HasActivePayRun);
            }
        }
    
        /// <summary>On a file made by New Company File: the tax table loaded, the payroll year 2026, and those employees on salary with base salary, tax and super.</summary>
        internal static void Employees(OpenCompanyFile file, params (string, decimal)[] employees)
        {
            // The answering alert replaces the file's message boxes, so every prompt raised while
            // driving the screens is answered Yes.
            file.Presenter.MessageBoxAlert = new AnsweringAlert();
            var path = System.IO.Path.Combine(file.Folder, "taxtables.txt");
            // Writes a tax table file with one scale for the load screen to read. It holds two
            // rows, in the same earnings, coefficient A, coefficient B order as the table in
            // Payroll.
            System.IO.File.WriteAllText(path, "[Header]\nRevisionDate=2024-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n99999, 0.2342, 93.2\n");
            // Opens the load screen from the screens menu, then fetches it among the open forms to
            // set the file path.
            ScreenReachTests.ScreensMenuItems(file).Single(i => i.Text == "LoadTaxTable").PerformClick();
            var load = (VALNEVIK.Huxley.App.Views.LoadTaxTablesView)file.Presenter.GetOpenFormOfType(UIViewType.LoadTaxTable);
            load.FilePath = path;
            ViewJoinTests.Buttons(load).Single(b => b.Text == "Load").PerformClick();
            load.Close();
            var settings = ScreenReachTests.FromScreensMenu(file, UIViewType.GeneralPayrollInfo);
            ((UIPayrollSettings)settings.DataRecord).CurrentYear = 2026;
            ViewJoinTests.Press(settings, "Record");
            // No tax file number is entered for any employee, so their pays are taxed at the top
            // rate, as in the tax test: 470 on 1000, net 530.
            foreach (var (name, salary) in employees)
            {
                FindAndAgedOpenTests.NewCard(file, "Employee", name);
                ViewJoinTests.Press(PayrollReachTests.Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Name == name, UIViewType.Card), "Payroll Details");
                var details = ViewJoinTests.View(file, UIViewType.EmployeePayrollDetails);
                var record = (VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll.UIEmployeePayrollDetails)details.DataRecord;
                record.PayBasis = EmployeePayBasis.Salary;
                record.AnnualSalary = salary;
                // Each category is picked in the combo box and then added as its own line, so the
                // three standard pay lines appear in this order.
                var category = (ComboBox)ViewFieldsTests.All(details).Single(c => c.Name == "PayrollCategory");
                foreach (var line in new[] { "Base Salary", "PAYG Withholding", "Superannuation Guarantee" })
                {
                    LedgerKindsTests.Pick(category, line);
                    ViewJoinTests.Press(details, "Add Category Line");
                }
                ViewJoinTests.Press(details, "Record");
                // All forms are closed after each employee so the next card list opens fresh.
                file.Presenter.CloseAllFormsExcept();
            }
        }

        /// <summary>Process Payroll run on the week to the payday and its pays recorded.</summary>
        internal static AnsweringAlert PayWeek(OpenCompanyFile file)
        {
            // Opens Process Payroll through the screens and keeps the alert it installs, so the
            // caller can read every prompt shown during the run.
            var alert = PayrollReachTests.ProcessPayroll(file);
            var period = ViewJoinTests.View(file, UIViewType.ProcessPayroll_SelectPayPeriod);
            var parameters = (UIPayRunParameters)period.DataRecord;
            parameters.PaymentDate = parameters.PayPeriodEnd = Payday;
            parameters.PayPeriodStart = Payday.AddDays(-6);
            // Recording the pay period screen builds the run and moves on to the employees screen,
            // whose Record then records every checked pay.
            ViewJoinTests.Press(period, "Record");
            ViewJoinTests.Press(ViewJoinTests.View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay), "Record");
            return alert;
        }

        [Fact]
        public void A_pay_and_a_liability_payment_from_an_account_of_cheques_numbered_by_hand_are_given_its_next_cheque_numbers_the_liability_s_as_its_screen_shows()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // A hand-numbered cheque from the Cheque Account sets its last cheque number
                // before any pay is made.
                var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(spend, null, "Account"), "Cheque Account");
                // The cheque is numbered by hand; the pay and the liability payment below are
                // expected to continue from it.
                ViewFieldsTests.Field(spend, null, "Event Id").Text = "004410";
                LedgerKindsTests.Record(spend, null, "Rent", "Paid Amount", "Rent", 20m);
                Employees(file, ("Jo Smith", 52000m));
                PayWeek(file);
                var liabilities = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollLiabilities);
                var payment = (UIPayLiabilityEvent)liabilities.DataRecord;
                // The liability type combo box is the one whose data source is an array of
                // PayLiabilityType values; setting it to Tax filters the list.
                ViewFieldsTests.All(liabilities).OfType<ComboBox>().Single(c => c.DataSource is object[] kinds && kinds.FirstOrDefault() is PayLiabilityType).SelectedItem = PayLiabilityType.Tax;
                payment.FromDate = Payday.AddDays(-30);
                payment.ToDate = payment.DateOccurred = Payday;
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(liabilities, null, "Account"), "Cheque Account");
                // The number the screen shows before recording is captured so the saved event id
                // can be compared with it.
                var shown = ViewFieldsTests.Field(liabilities, null, "Event Id").Text;
                ViewJoinTests.Press(liabilities, "Record");

                file.Reopen();
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The next numbers after the hand-entered cheque are 4411 for the pay and 4412 for
                // the liability payment, with the leading zeros not kept.
                Assert.Equal("4412", shown);
                Assert.Equal(new[] { "4411", shown }, new[] { db.Table<EmployeePaymentEvent>().Single().EventId, db.Table<PayLiability>().Single().EventId });
            }
        }

        [Fact]
        public void A_pay_recorded_while_transactions_can_t_be_changed_opens_read_only_and_its_reversal_takes_its_postings_off()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                Employees(file, ("Jo Smith", 52000m));
                // Balances are captured before paying, so the reversal can be shown to restore
                // every account exactly.
                var before = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Select(a => a.CurrentBalance).ToList();
                PayWeek(file);
                // Turning off changeable transactions before reopening makes the saved pay open
                // read-only.
                LedgerKindsTests.Changeable(file, false);
                file.Reopen();

                var opened = LedgerKindsTests.Found(file, "Pay; Jo Smith", UIViewType.PayEmployees);
                // A read-only pay offers neither Record nor Delete, and its memo cannot be edited.
                Assert.DoesNotContain(ViewJoinTests.Buttons(opened), b => b.Text == "Record" || b.Text == "Delete");
                Assert.False(ViewFieldsTests.Field(opened, null, "Memo").Enabled);
                ViewJoinTests.Press(opened, "Reverse Transaction");
                var reversal = ViewJoinTests.View(file, UIViewType.PayEmployees);
                var shown = ViewFieldsTests.Field(reversal, null, "Event Id").Text;
                // The reversal shows the pay's net 530 negated.
                Assert.Equal("-530", ViewFieldsTests.Field(reversal, null, "Amount").Text);
                ViewJoinTests.Press(reversal, "Record");

                file.Reopen();
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var pays = db.Table<EmployeePaymentEvent>().ToList();
                // The original keeps its event id and is not a reversal; the reversal keeps the
                // number its screen showed.
                Assert.Equal(new[] { ("PAY000001", 530m, false), (shown, -530m, true) }, pays.Select(p => (p.EventId, p.Amount, p.IsReversal)));
                Assert.Equal(pays[0].Lines.Select(l => -l.Amount), pays[1].Lines.Select(l => l.Amount));
                // Each reversal line negates the original line, so every account balance returns
                // to its value from before the pay.
                Assert.Equal(before, db.Table<Account>().Select(a => a.CurrentBalance).ToList());
            }
        }

        [Fact]
        public void A_new_file_pays_two_employees_into_the_payroll_accounts_it_links_with_none_linked_by_hand()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Salaries of 52000 and 39000 give weekly pays of 1000 and 750, 1750 in wages in
                // all.
                Employees(file, ("Jo Smith", 52000m), ("Ann Hour", 39000m));
                var alert = PayWeek(file);
                // No prompt mentions linked accounts: a new file already links the payroll
                // accounts the pays need.
                Assert.DoesNotContain(alert.Messages, m => m.Contains("linked"));

                file.Reopen();
                var db = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                decimal Balance(string account) => db.Table<Account>().Single(a => a.Name == account).CurrentBalance;
                var pays = db.Table<EmployeePaymentEvent>().ToList();
                Assert.Equal(2, pays.Count);
                Assert.All(pays, p => Assert.Equal(db.Table<Account>().Single(a => a.Name == "Cheque Account").Id, p.AccountId));
                // Both pays draw on the Cheque Account, which falls by their total net; super
                // expense is 201.25 for the week.
                Assert.Equal(new[] { 1750m, 201.25m, -pays.Sum(p => p.Amount) }, new[] { "Wages and Salaries", "Superannuation", "Cheque Account" }.Select(Balance));
                // Payroll Liabilities holds what was withheld plus the super accrued: wages − net
                // pay + super.
                Assert.Equal(1750m - pays.Sum(p => p.Amount) + 201.25m, Balance("Payroll Liabilities"));
            }
        }

        /// <summary>Pay Liabilities opened on the tax withheld up to the payday, paid on it from the Cheque Account.</summary>
        private static VALNEVIK.Huxley.App.Views.GenericView TaxToPay(OpenCompanyFile file)
        {
            // The fields are filled through the view's controls, not the record, so the screen's
            // own field handling runs.
            var liabilities = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollLiabilities);
            ViewFieldsTests.Field(liabilities, null, "From Date").Text = Payday.AddDays(-30).ToShortDateString();
            ViewFieldsTests.Field(liabilities, null, "Date Occurred").Text = Payday.ToShortDateString();
            // Choosing Tax lists the tax withheld between the from date and the date occurred.
            LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(liabilities, null, "Last Selected Liability Type"), "Tax");
            LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(liabilities, null, "Account"), "Cheque Account");
            return liabilities;
        }

        [Fact]
        public void Pays_and_the_payment_of_their_tax_are_found_on_the_payroll_tab_by_their_category_and_by_its_employee()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                Employees(file, ("Jo Smith", 52000m), ("Ann Hour", 39000m));
                PayWeek(file);
                ViewJoinTests.Press(TaxToPay(file), "Record");

                file.Reopen();
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactionsPayrollCategory);
                FindAndAgedOpenTests.Pick(find, "Payroll Category ID", "Base Salary");
                ViewJoinTests.Press(find, "Search");
                ViewJoinTests.WaitFor(() => ViewJoinTests.Rows(find).Count > 0);
                (string, decimal)[] Found() => ViewJoinTests.Rows(find).Cast<UIFindTransactionDebitCreditSummary>().Select(r => (r.Memo, r.Debit)).OrderBy(r => r.Debit).ToArray();
                // Base salary rows are ordered by debit, so the second employee's 750 comes before
                // 1000.
                Assert.Equal(new[] { ("Base Salary", 750m), ("Base Salary", 1000m) }, Found());
                FindAndAgedOpenTests.Pick(find, "Payroll Category ID", "PAYG Withholding");
                ViewJoinTests.Press(find, "Search");
                // The tax category finds three rows: one from each pay and one from the liability
                // payment.
                ViewJoinTests.WaitFor(() => ViewJoinTests.Rows(find).Count == 3);
                var paid = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PayLiability>().Single().Lines.Single().Amount;
                // The pays credit tax, so their debit is 0; only the liability payment debits the
                // tax, by the amount paid.
                Assert.Equal(new[] { ("PAYG Withholding", 0m), ("PAYG Withholding", 0m), ("PAYG Withholding", paid) }, Found());
                FindAndAgedOpenTests.Pick(find, "Payroll Category ID", "Base Salary");
                FindAndAgedOpenTests.Pick(find, "Employee ID", "Ann Hour");
                ViewJoinTests.Press(find, "Search");
                // Adding an employee filter to the salary search leaves only that employee's row.
                ViewJoinTests.WaitFor(() => ViewJoinTests.Rows(find).Count == 1);
                Assert.Equal(new[] { ("Base Salary", 750m) }, Found());
            }
        }

        [Fact]
        public void A_liability_payment_opened_while_transactions_can_t_be_changed_lists_the_liabilities_it_paid()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Collects the liability rows bound to any grid on a view, so the list on the
                // entry screen and on the reopened payment can be compared.
                IEnumerable<UIPayLiabilityInformation> Rows(Control view) => view.Controls.OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()).Select(r => r.DataBoundItem).OfType<UIPayLiabilityInformation>();
                Employees(file, ("Jo Smith", 52000m));
                PayWeek(file);
                var liabilities = TaxToPay(file);
                ViewFieldsTests.Field(liabilities, null, "Memo").Text = "PAYG paid";
                // The rows are captured before recording, because the screen is checked after a
                // reopen only in read-only form.
                var listed = Rows(liabilities).Select(r => (r.PayrollCategoryName, r.Amount)).ToList();
                Assert.Equal(new[] { "PAYG Withholding" }, listed.Select(r => r.PayrollCategoryName));
                ViewJoinTests.Press(liabilities, "Record");
                // The next payment opens on the kind last chosen in the file's session, kept by the screen before.
                var next = ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollLiabilities);
                Assert.Equal("Tax", ViewFieldsTests.Field(next, null, "Last Selected Liability Type").Text);
                next.Close();
                LedgerKindsTests.Changeable(file, false);

                file.Reopen();
                var opened = LedgerKindsTests.Found(file, "PAYG paid", UIViewType.PayrollLiabilities);
                Assert.DoesNotContain(ViewJoinTests.Buttons(opened), b => b.Text == "Record");
                var paid = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PayLiability>().Single().Lines.Single().Amount;
                // Only the tax was listed, and its amount matches the saved payment line.
                Assert.Equal(new[] { ("PAYG Withholding", paid) }, listed);
                Assert.Equal(new[] { ("PAYG Withholding", paid) }, Rows(opened).Select(r => (r.PayrollCategoryName, r.Amount)));
                // A nonzero amount makes sure the comparisons above matched an actual payment, not
                // two empty amounts.
                Assert.NotEqual(0m, paid);
            }
        }
}
}
