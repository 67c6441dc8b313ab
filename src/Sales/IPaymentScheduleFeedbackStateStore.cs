/*
 * Declares per-company-file state for the payment schedule feedback prompt.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public interface IPaymentScheduleFeedbackStateStore
	{
		bool IsEnabledForCurrentCompanyFile();
		/// <summary>
		/// Returns an int.
		/// </summary>
		int RecordPartPaymentEmailSent();
		/// <summary>
		/// Returns a bool.
		/// </summary>
		bool TryClaimPaymentScheduleFeedbackPrompt();
	}
}
