using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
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
    public class SingleTouchPayrollContext : UIContext, ISingleTouchPayrollContext, ISingleTouchPayrollLandingContext
    {
        public SingleTouchPayrollContext(IUIContext session) : base(session)
        {
        }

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
            SingleTouchPayrollReportingServer.Lodge(authToken, Database.FindAll<IEmployeePaymentEvent>().Select(e => e.Id).ToList());
        }

        public void SendToStp(DateTime paymentDate, string authToken)
        {
            SingleTouchPayrollReportingServer.Lodge(authToken, Database.FindAll<IEmployeePaymentEvent>().Where(e => e.PaymentDate.Date == paymentDate.Date).Select(e => e.Id).ToList());
        }

        /// <summary>What stops reporting: the company's ABN, loaded tax tables, and payroll details for every employee.</summary>
        public IEnumerable<IValidationResult> DoReadinessCheck()
        {
            var results = new List<IValidationResult>();
            if (string.IsNullOrWhiteSpace(Company?.ABN))
            {
                results.Add(new ValidationResult(Severity.Error, nameof(ICompany.ABN), "The company's ABN is needed for single touch payroll reporting."));
            }
            if (Database.Table<TaxTable>().Count == 0)
            {
                results.Add(new ValidationResult(Severity.Error, "TaxTables", "Tax tables must be loaded."));
            }
            var detailed = Database.Table<EmployeePayrollDetails>().Select(d => d.EmployeeId).ToList();
            foreach (var employee in Database.Table<Card>().Where(c => c.Type == CardType.Employee && !detailed.Contains(c.Id)))
            {
                results.Add(new ValidationResult(Severity.Error, "EmployeePayrollDetails", $"{employee.Name} has no payroll details.", target: employee.Id));
            }
            return results;
        }
    }
}
