using System.Collections.Generic;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The online onboarding service's answer to an invitation sent: the employee card made for it, or why it was refused.</summary>
    public interface IEmployeeFlareOnboardingContainerResult
    {
        bool Success { get; }
        int? EmployeeId { get; }
        IEnumerable<string> ErrorDisplayMessages { get; }
    }
}
