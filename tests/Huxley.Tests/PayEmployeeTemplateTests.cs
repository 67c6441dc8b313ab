/*
 * Checks the pay run's pay employee screen against a file built by Payroll that has one weekly
 * employee. The screen is reached both from the pay run's employee list and by opening it directly
 * on a template. Wages, tax and super are worked out again as the screen's lines change. The tests
 * follow those amounts from the screen into the saved pay run and then into the recorded
 * paycheque, reopening the file between steps. Every question a screen asks goes to
 * AnsweringAlert, which Answering sets into the screen's private field, so a test can read the
 * questions and choose the answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class PayEmployeeTemplateTests
    {
        /// <summary>
        /// A fixed payday keeps the pay period and the statement text the same on every run.
        /// </summary>
        private static readonly DateTime Payday = new DateTime(2025, 7, 4);

        /// <summary>Answers No to every question and keeps what it was asked.</summary>
        private sealed class AnsweringAlert : IMessageBoxAlert
        {
            /// <summary>
            /// Stays No unless a test changes it; the first test sets Yes before it records the pay
            /// run.
            /// </summary>
            public DialogResult Answer { get; set; } = DialogResult.No;
            public List<string> Messages { get; } = new List<string>();
            public DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK, string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Asked(message);
            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Asked(message);
            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Asked(message);
            public DialogResult ShowErrorMessage(string message) => Asked(message);
            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Asked(message);
            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Asked(message);

            private DialogResult Asked(string message)
            {
                Messages.Add(message);
                return Answer;
            }
        }

        /// <summary>
        /// A payroll file: a payroll cheque account and linked accounts, wages of the category given,
        /// tax, 12% super and a tax table; one weekly employee on $52,000 a year or $30 an hour for 38 hours.
        /// </summary>
        private static CompanyFileDatabase Payroll(OpenCompanyFile file, WagePayrollCategoryType wages)
        {
            var db = ((UIContext)file.Context()).Database;
            var accounts = new[] { AccountType.Asset, AccountType.Expense, AccountType.Liability, AccountType.Expense, AccountType.Liability };
            for (var i = 0; i < accounts.Length; i++)
            {
                // Account Ids 1 to 5 follow the order of the types, so the linked settings below
                // can refer to them by position.
                db.Table<Account>().Add(new Account { Id = i + 1, AccountType = accounts[i], AccountNumber = "100" + i, Name = "Account " + (i + 1) });
            }
            // Each setting is linked to the account at the same position:
            // FlexibleAccountWithNameOption1 to asset 1, the expense control to 2, tax payable to
            // liability 3, super expense to 4 and super liability to 5.
            var linked = new[] { DefaultAccountSettingType.FlexibleAccountWithNameOption1, DefaultAccountSettingType.PayrollExpenseControlAccount, DefaultAccountSettingType.PayrollPayAsYouGoTaxPayableAccount, DefaultAccountSettingType.SuperannuationExpense, DefaultAccountSettingType.SuperannuationLiability };
            for (var i = 0; i < linked.Length; i++)
            {
                db.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = linked[i], AccountId = i + 1 });
            }
            db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Wages", Type = PayrollCategoryType.Wages, WageType = wages });
            db.Table<TaxPayrollCategory>().Add(new TaxPayrollCategory { Id = 2, Name = "PAYG Withholding", Type = PayrollCategoryType.Tax });
            db.Table<SuperannuationExpensePayrollCategory>().Add(new SuperannuationExpensePayrollCategory { Id = 3, Name = "Superannuation Guarantee", Type = PayrollCategoryType.Superannuation, CalculationBasis = SuperannuationCalculationBasis.PercentageOfPayrollCategory, CalculationBasisPercentage = 12 });
            // Earnings under 500 pay no tax. Under 2000, the tests' amounts follow 0.2 × earnings
            // − 100, so 1000 gives 100, 1200 gives 140 and 900 gives 80.
            db.Table<TaxTable>().Add(new TaxTable { Id = 1, Description = "Tax Free Threshold", Lines = new List<TaxTableLine> { new TaxTableLine { EarningsLessThan = 500 }, new TaxTableLine { EarningsLessThan = 2000, CoefficientA = 0.2m, CoefficientB = 100 } } });
            db.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, Name = "Smith", Name2 = "Jo", IsIndividual = true });
            // 52000 a year paid weekly is 1000 a pay, and 38 hours at 30 an hour is 1140. The
            // standard pay has one line per category, with hours only on the wages line.
            db.Table<EmployeePayrollDetails>().Add(new EmployeePayrollDetails
            {
                Id = 1, EmployeeId = 1, TaxFileNumber = "123456782", PayFrequency = FrequencyOfPay.Weekly, AnnualSalary = 52000, HourlyRate = 30, HoursInWeeklyPayPeriod = 38, TaxTableId = 1,
                StandardPay = new[] { 1, 2, 3 }.Select(id => (IEmployeePayrollDetailsLineBase)new EmployeePayrollDetailsLine { Id = id, PayrollCategoryId = id, Hours = id == 1 ? 38 : 0 }).ToList(),
            });
            db.Single<PayrollSettings>().CurrentYear = 2026;
            db.Save();
            // The pay run is started for weekly employees only, on a seven-day period that ends on
            // the payday and is paid that day.
            var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            parameters.LeaveInAdvance = ARLiveDynamicType<IPayRunLeaveInAdvance>.NewInstance();
            parameters.Filter.PaymentFrequency = EmployeePaymentFrequency.Weekly;
            parameters.PaymentDate = parameters.PayPeriodEnd = Payday;
            parameters.PayPeriodStart = Payday.AddDays(-6);
            new PayRunContext(file.Context()).StartPayRun(parameters, null);
            return db;
        }

        private static T Screen<T>(OpenCompanyFile file, T controller, EntityInfo info) where T : IController
        {
            // Each controller gets a context made for its own type before it is used.
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), info);
            return controller;
        }

        /// <summary>The screen asks its questions of the alert given (its constructor taking one is internal).</summary>
        private static PayEmployeeTemplateController Answering(PayEmployeeTemplateController pay, IMessageBoxAlert alert)
        {
            // GetField returns null when no field has that name, and SetValue then throws, so a
            // renamed field fails the test at once.
            typeof(PayEmployeeTemplateController).GetField("_messageBoxAlert", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pay, alert);
            return pay;
        }

        [Fact]
        public void A_pay_changed_on_the_pay_employee_screen_is_worked_out_again_kept_in_the_saved_pay_run_and_recorded_on_the_paycheque()
        {
            using (var file = new OpenCompanyFile())
            {
                Payroll(file, WagePayrollCategoryType.Salary);
                var alert = new AnsweringAlert();
                var employees = Screen(file, new SelectEditEmployeesPayController(alert, null), new EntityInfo(EditMode.Edit));
                Assert.True(employees.DataRecord.IncludeStandardPay);
                // Net pay is the 1000 salary less 100 tax; super is not taken off it.
                employees.BuildEmployeePaymentTemplateSummaries();
                Assert.Equal(900m, employees.TotalNetPay);
                employees.LaunchPayEmployeeTemplate(employees.EmployeePaymentTemplateSummaries.Single());
                var view = (GenericView)file.Presenter.GetOpenFormOfType(UIViewType.ProcessPayroll_PayEmployee);
                var pay = Answering((PayEmployeeTemplateController)view.Controller, alert);
                // DataRecord is still null just after the view opens. The loop pumps messages
                // every 10 ms, up to 500 times, until the record is set.
                for (var i = 0; i < 500 && pay.DataRecord == null; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.Equal("Smith, Jo", pay.DataRecord.Employee.CardName);
                // Super is 12% of wages, so 120 on 1000.
                Assert.Equal(new[] { 1000m, 100m, 120m }, pay.PaymentTemplateLines.Select(l => l.Amount));

                pay.PaymentTemplateLines.First().Amount = 1200;
                // Changing the wages works out the other lines again: tax is 0.2 × 1200 − 100 =
                // 140 and super is 144.
                Assert.Equal(new[] { 1200m, 140m, 144m }, pay.PaymentTemplateLines.Select(l => l.Amount));
                // The view's private Save is called by reflection, after which the employee list's
                // net pay is 1200 − 140 = 1060.
                view.GetType().GetMethod("Save", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(view, null);
                Assert.Equal(1060m, employees.TotalNetPay);
                ((IPayRunContext)employees.Context).SavePayRunDocument(new[] { 1 });

                file.Reopen();
                var record = Screen(file, new SelectEditEmployeesPayController(alert, null), new EntityInfo(EditMode.Edit));
                Assert.True(record.DataRecord.IncludeStandardPay);
                record.BuildEmployeePaymentTemplateSummaries();
                Assert.Equal(1060m, record.TotalNetPay);
                alert.Answer = DialogResult.Yes;
                // With Yes as the answer, recording the employees' pay returns null and writes one
                // paycheque with the saved amounts.
                Assert.Null(record.SaveChanges(record.EmployeePaymentTemplateSummaries.Cast<IUIObject>().ToList()));

                file.Reopen();
                var paycheque = (EmployeePaymentEvent)file.Context().CreateService<IEmployeePaymentEventService>().GetAllItems().Single();
                Assert.Equal(new[] { 1200m, 140m, 144m }, paycheque.Lines.Select(l => l.Amount));
                Assert.Equal(1060m, paycheque.Amount);
            }
        }

        [Fact]
        public void Hours_typed_are_paid_at_the_hourly_rate_a_tax_typed_is_kept_until_the_wages_change_and_a_pay_by_bank_transfer_needs_an_account_number()
        {
            using (var file = new OpenCompanyFile())
            {
                Payroll(file, WagePayrollCategoryType.Hourly);
                var container = new PayRunContext(file.Context()).GetContainerObject();
                // The screen is given a clone, so the container's own template is left as it was.
                // Validation later runs on this same clone.
                var template = ProjectionCloneUtility.Clone(container.EmployeePaymentTemplates.Single());
                var alert = new AnsweringAlert();
                var pay = Screen(file, Answering(new PayEmployeeTemplateController(), alert), new EntityInfo(typeof(UIEmployeePaymentTemplate), 1, EditMode.Edit, new ProcessPayrollArgs(container.PayRun, template, container.ReferenceDataContainer)));
                // 38 hours at 30 is 1140, tax is 0.2 × 1140 − 100 = 128, and super at 12% is
                // 136.8.
                Assert.Equal(new[] { 1140m, 128m, 136.8m }, pay.PaymentTemplateLines.Select(l => l.Amount));

                var wages = pay.PaymentTemplateLines.OfType<UIEmployeePaymentTemplateHourlyWagesLine>().Single();
                wages.Hours = 40;
                Assert.Equal(new[] { 1200m, 140m, 144m }, pay.PaymentTemplateLines.Select(l => l.Amount));
                // A typed tax amount is kept while the wages stay the same, and is replaced when
                // the hours change: 30 hours gives 900, tax 80 and super 108.
                pay.PaymentTemplateLines.OfType<UIEmployeePaymentTemplateTaxLine>().Single().Amount = 200;
                Assert.Equal(new[] { 1200m, 200m, 144m }, pay.PaymentTemplateLines.Select(l => l.Amount));
                wages.Hours = 30;
                Assert.Equal(new[] { 900m, 80m, 108m }, pay.PaymentTemplateLines.Select(l => l.Amount));
                // None of these changes asked a question.
                Assert.Empty(alert.Messages);

                pay.DataRecord.PaymentMethod = PaymentMethodEmployee.PayViaElectronicBankTransfer;
                // Paying by electronic transfer fills the statement text from the payment date.
                Assert.Equal("Pay " + Payday.ToShortDateString(), pay.DataRecord.StatementText);
                var context = file.Context();
                var checks = context.CreateService<IPayRunValidationService>(false);
                var data = context.GetPayRunValidationReferenceData(container.ReferenceDataContainer, container.PayRun);
                // While the template's single allocation has no banking details, validation
                // reports the EFT error. Once a BSB, an account number and a name are set, no
                // error is left.
                Assert.Contains(checks.ValidateAggregate(template, data), r => r.Severity == VALNEVIK.Huxley.API.Core.Validation.Severity.Error && r.Message == VALNEVIK.Huxley.UI.Resources.Languages.ValidationCodes_PayEmployeeTemplate_EmployeeWillBePaidByEFT);
                var account = template.EmployeePaymentTemplateAllocations.Values.Single();
                account.BankingDetails = new BankingDetails { BankNumber = "062000", AccountNumber = "12345678", AccountName = "J Smith" };
                Assert.DoesNotContain(checks.ValidateAggregate(template, data), r => r.Severity == VALNEVIK.Huxley.API.Core.Validation.Severity.Error);
            }
        }
    }
}
