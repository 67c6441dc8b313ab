// Stands in for the employee benefits online service. It cannot be reached here, so it answers
// as the service does for a company that has not taken up employee benefits.
using VALNEVIK.Huxley.API.Services.Flare;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Stubs
{
    public class EmployeeBenefitsService : IEmployeeBenefitsService
    {
        public EmployeeBenefitsService(CompanyFileDatabase database)
        {
        }

        public IEmployeeBenefitsConsentState GetEmployeeBenefitsConsentState(string token, string userId) => new EmployeeBenefitsAnswer();

        public IEmployeeBenefitsUrl GetEmployeeBenefitsUrl(string token, string userId) => new EmployeeBenefitsAnswer();

        public IEmployeeBenefitsBackfillResult EmployeeBenefitsBackfill(string token, string userId) => new EmployeeBenefitsAnswer();

        public IEmployeeBenefitsEmployeeCheck GetEmployeeBenefitsEmployeeCheck(string token, string userId) => new EmployeeBenefitsAnswer();

        public IEmployeeBenefitsTaskSummary GetEmployeeBenefitsTaskSummary(string token, string userId) => new EmployeeBenefitsAnswer();
    }
}
