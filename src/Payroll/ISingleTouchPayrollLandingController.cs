/*
 * Extends the base controller with resending pay events, an onboarding readiness check and
 * handling the onboarding outcome.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
	public interface ISingleTouchPayrollLandingController : IStpBaseController
	{
		bool ResendPayEvents();
		bool IsReadyForOnboarding();
		void ProcessStpOnboardingResult(bool isOnboardingSuccessful);
	}
}
