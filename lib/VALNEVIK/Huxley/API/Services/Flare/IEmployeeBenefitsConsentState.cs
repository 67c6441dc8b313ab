/*
 * Consent state from the benefits service: whether benefits are enabled.
 */
namespace VALNEVIK.Huxley.API.Services.Flare
{
    public interface IEmployeeBenefitsConsentState
    {
        bool BenefitsEnabled { get; }
    }
}
