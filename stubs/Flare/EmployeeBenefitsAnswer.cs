// Stands in for the employee benefits online service's answers: no consent, no portal address,
// nothing backfilled and no tasks.
using VALNEVIK.Huxley.API.Services.Flare;

namespace VALNEVIK.Huxley.Stubs
{
    public class EmployeeBenefitsAnswer : IEmployeeBenefitsConsentState, IEmployeeBenefitsUrl, IEmployeeBenefitsBackfillResult, IEmployeeBenefitsEmployeeCheck, IEmployeeBenefitsTaskSummary
    {
        public bool BenefitsEnabled => false;
        public bool? Success => false;
        public string BenefitsUrl => null;
        public int EmployeesBackfilled => 0;
        public int TaskCount => 0;
        public string TaskAction => null;
    }
}
