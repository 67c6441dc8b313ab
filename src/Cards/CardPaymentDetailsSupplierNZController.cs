/*
 * Adds nothing and behaves exactly as CardPaymentDetailsController, which it extends.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	public class CardPaymentDetailsSupplierNZController : CardPaymentDetailsController
	{
	}
}
