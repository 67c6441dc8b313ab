/*
 * Each call takes the same token and user id pair and hands back its own small read-only result
 * interface, so a caller needs both values before asking anything of the service.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Flare
{
    /// <summary>The employee benefits online service, asked for the signed-in user by their token.</summary>
    public interface IEmployeeBenefitsService : IServiceBase
    {
        IEmployeeBenefitsConsentState GetEmployeeBenefitsConsentState(string token, string userId);
        IEmployeeBenefitsUrl GetEmployeeBenefitsUrl(string token, string userId);
        IEmployeeBenefitsBackfillResult EmployeeBenefitsBackfill(string token, string userId);
        IEmployeeBenefitsEmployeeCheck GetEmployeeBenefitsEmployeeCheck(string token, string userId);
        IEmployeeBenefitsTaskSummary GetEmployeeBenefitsTaskSummary(string token, string userId);
    }
}
