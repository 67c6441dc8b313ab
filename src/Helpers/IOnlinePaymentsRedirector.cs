/*
 * Redirects to online payment pages: a plain redirect, id verification, or tap-to-pay onboarding.
 * Each takes a serial number, a data file guid and the activation state, and two of them also take
 * an optional grace period end date.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
	public interface IOnlinePaymentsRedirector
	{
		void RedirectOnly(
			string serialNumber,
			Guid? dataFileGuid,
			string abn,
			bool isActivated,
			bool isOnlinePaymentsRegistered,
			DateTime? gracePeriodEndDate = null);

		void RedirectToIdVerification(
			string serialNumber,
			Guid? dataFileGuid,
			bool isActivated,
			DateTime? gracePeriodEndDate = null);

		void RedirectToTapToPayOnboarding(
			Guid? dataFileGuid, string serialNumber, string abn, bool isActivated, bool isOnlinePaymentsRegistered);
		/// <summary>
		/// Returns an IOnlinePaymentsRedirector, so the tracking source can be set in a chained
		/// call before a redirect.
		/// </summary>
		IOnlinePaymentsRedirector SetTrackingSource(string source);
	}
}
