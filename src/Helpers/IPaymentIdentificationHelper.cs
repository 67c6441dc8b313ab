/*
 * Decides whether payment identification should run and gets its result from a supplied container.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
	public interface IPaymentIdentificationHelper
	{
		IPaymentIdentificationContainerResult GetPaymentIdentificationResult(IPaymentIdentificationContainer container);

		bool ShouldIdentifyPayment();
	}
}
