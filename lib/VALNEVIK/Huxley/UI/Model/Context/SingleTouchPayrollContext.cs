using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.SingleTouchPayroll;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The single touch payroll screens' session: whether the file is registered for reporting,
    /// what must be put right before it can be, and the reporting of recorded pays to the tax office.
    /// </summary>
    public class SingleTouchPayrollContext : UIContext, ISingleTouchPayrollContext, ISingleTouchPayrollLandingContext, ISingleTouchPayrollReadinessCheckContext
    {
        public SingleTouchPayrollContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The kinds of payroll category that single touch payroll reports, by the category list that keeps them: each needs its reporting category chosen.</summary>
        private static readonly Dictionary<PayrollCategoryType, string> ReportedKinds = new Dictionary<PayrollCategoryType, string>
        {
            { PayrollCategoryType.Wages, "Wages" }, { PayrollCategoryType.Deduction, "Deductions" }, { PayrollCategoryType.Tax, "Taxes" },
            { PayrollCategoryType.SuperannuationExpense, "Superannuation" }, { PayrollCategoryType.SuperannuationDeductionBeforeTax, "Superannuation" }, { PayrollCategoryType.SuperannuationDeductionAfterTax, "Superannuation" },
        };

        public bool IsStpRegistered => CreateService<ICompanyPropertyService>(false).GetProperty(KnownCompanyProperty.StpRegistered)?.Value ?? false;

        /// <summary>A successful sign-up for reporting registers the file.</summary>
        public void ProcessStpOnboardingResult(bool isOnboardingSuccessful)
        {
            if (!isOnboardingSuccessful)
            {
                return;
            }
            var properties = CreateService<ICompanyPropertyService>(false);
            var registered = properties.GetProperty(KnownCompanyProperty.StpRegistered) ?? new CompanyProperty { Name = KnownCompanyProperty.StpRegistered.ToString() };
            registered.Value = true;
            if (registered.IsNew)
            {
                properties.InsertItem(registered);
            }
            else
            {
                properties.UpdateItem(registered);
            }
        }

        public void SendAllPayEvents(string authToken)
        {
            SingleTouchPayrollReportingServer.Lodge(authToken, Database.Id, Database.FindAll<IEmployeePaymentEvent>().ToList());
        }

        public void SendToStp(DateTime paymentDate, string authToken)
        {
            SingleTouchPayrollReportingServer.Lodge(authToken, Database.Id, Database.FindAll<IEmployeePaymentEvent>().Where(e => e.PaymentDate.Date == paymentDate.Date).ToList());
        }

        /// <summary>What stops reporting: the company's ABN, loaded tax tables, payroll details for every employee, and a reporting category for every payroll category reported.</summary>
        public IEnumerable<IValidationResult> DoReadinessCheck()
        {
            return DoFilteredReadinessCheck(null);
        }

        /// <summary>The readiness check of the employees and payroll categories the filter names (all without one); the business's own checks always.</summary>
        public IEnumerable<IValidationResult> DoFilteredReadinessCheck(ISingleTouchPayrollReadinessCheckFilter filter)
        {
            var results = new List<IValidationResult>();
            if (string.IsNullOrWhiteSpace(Company?.ABN))
            {
                results.Add(Error(nameof(ICompany.ABN), new StpReadinessCheckEmployerErrorParams { Error = "The company's ABN is needed for single touch payroll reporting.", Kind = "ABN" }));
            }
            if (Database.Table<TaxTable>().Count == 0)
            {
                results.Add(Error("TaxTables", new StpReadinessCheckEmployerErrorParams { Error = "Tax tables must be loaded.", Kind = "TaxTables" }));
            }
            var detailed = Database.Table<EmployeePayrollDetails>().Select(d => d.EmployeeId).ToList();
            var employees = Database.Table<Card>().Where(c => c.Type == CardType.Employee && (filter == null || filter.EmployeeIds.Contains(c.Id)));
            foreach (var employee in employees.Where(c => !detailed.Contains(c.Id)))
            {
                results.Add(Error("EmployeePayrollDetails", new StpReadinessCheckEmployeeErrorParams { CardId = employee.Id, Name = employee.Name, Error = "The employee has no payroll details.", Kind = "PayrollDetails" }));
            }
            var categoryIds = (filter as ARLive.SingleTouchPayrollReadinessCheckFilter)?.PayrollCategoryIds;
            foreach (var category in Database.FindAll<PayrollCategory>().Where(c => c.StpCategory == STPCategory.None && ReportedKinds.ContainsKey(c.Type) && (categoryIds == null || categoryIds.Contains(c.Id))))
            {
                results.Add(Error(nameof(PayrollCategory.StpCategory), new StpReadinessCheckPayrollCategoryErrorParams { Id = category.Id, CategoryName = category.Name, PayrollCategoryGroupType = ReportedKinds[category.Type], Error = "The payroll category has no single touch payroll category.", Kind = "StpCategory" }));
            }
            return results;
        }

        private static IValidationResult Error(string propertyName, IStpReadinessCheckErrorParams error)
        {
            return new ValidationResult(Severity.Error, propertyName, error.ToString(), (int)PayrollServiceError.PayrollReadinessCheckValidationError) { Parameters = new object[] { error } };
        }
    }
}
