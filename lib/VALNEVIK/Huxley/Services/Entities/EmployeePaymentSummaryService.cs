using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Employees' payment summary details; a new ETP has no code chosen yet.</summary>
    public class EmployeePaymentSummaryService : IIntEmployeePaymentSummaryService
    {
        public EmployeePaymentSummaryService(CompanyFileDatabase database)
        {
        }

        public IEtpDetails GetNewEtpInformation()
        {
            return new EtpDetails();
        }
    }
}
