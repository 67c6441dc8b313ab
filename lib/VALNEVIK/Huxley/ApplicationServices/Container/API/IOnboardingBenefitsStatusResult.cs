/*
 * Result of a benefits status lookup: whether the lookup worked and the status found.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IOnboardingBenefitsStatusResult
    {
        bool Success { get; }
        FlareOnboardingBenefitsStatus BenefitStatus { get; }
    }
}
