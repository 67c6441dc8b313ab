/*
 * Base controller with enablement and phase flags, an auth token, an app URL, and a portal-launch
 * check.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
	public interface IStpBaseController : IControllerBusinessObject
	{
		bool IsStpEnabled { get; }

		string GetAuthToken();

		bool CanLaunchPayrollReportingPortal();

		string ValnevikAppUrl { get; }

		bool IsStpPhase2 { get; }
	}
}
