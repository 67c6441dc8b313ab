/*
 * Reports two flags from an onboarding check, onboarded and snapshot created, both false until
 * set.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class EmployeeSelfOnboardingCheckOnboardedContainerResult : IEmployeeSelfOnboardingCheckOnboardedContainerResult
    {
        public bool FlareOnboarded { get; set; }
        public bool SnapshotCreated { get; set; }
    }
}
