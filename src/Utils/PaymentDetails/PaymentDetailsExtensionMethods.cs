/*
 * Copies card payment details from a payment form back onto the stored customer or supplier card
 * and saves it through the card service. Each method acts only when the form holds payment
 * details, its UpdateCustomerPaymentDetails flag is set, those details are card payment details,
 * and the loaded card has the expected type. Otherwise it does nothing. Only card name, card
 * number, notes and payment method id are copied.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.PaymentDetails
{
	public static class PaymentDetailsExtensionMethods
	{
		public static void UpdateCustomerPaymentDetails(this BaseController controller, int cardID,
			IUIBasePaymentDetail paymentDetails)
		{
			if (paymentDetails.PaymentDetails != null && paymentDetails.UpdateCustomerPaymentDetails)
			{
				var newPayment = paymentDetails.PaymentDetails.BusinessObject as ICardPaymentDetails;
				if (newPayment != null)
				{
					var service = ((IServiceCreator)controller.Context).CreateService<ICardService>(false);
					var customer = service.GetItemById(cardID) as ICustomer;
					if (customer != null)
					{
						// The cast assumes the customer's stored payment details are card payment
						// details. The fields change in place on the loaded customer, and
						// UpdateItem then saves them.
						ICardPaymentDetails cardPayment = (ICardPaymentDetails)customer.PaymentDetails;
						cardPayment.CardName = newPayment.CardName;
						cardPayment.CardNumber = newPayment.CardNumber;
						cardPayment.Notes = newPayment.Notes;
						cardPayment.PaymentMethodId = newPayment.PaymentMethodId;
						service.UpdateItem(customer);
					}
				}
			}
		}

		public static void UpdateSupplierRefundDetails(this BaseController controller, int cardID,
			IUIBasePaymentDetail paymentDetails)
		{
			// Gated by the same UpdateCustomerPaymentDetails flag as the customer method.
			if (paymentDetails.PaymentDetails != null && paymentDetails.UpdateCustomerPaymentDetails)
			{
				var newPayment = paymentDetails.PaymentDetails.BusinessObject as ICardPaymentDetails;
				if (newPayment != null)
				{
					var service = ((IServiceCreator)controller.Context).CreateService<ICardService>(false);
					var supplier = service.GetItemById(cardID) as ISupplier;
					if (supplier != null)
					{
						// Writes into the supplier's refund details, not its payment details.
						ICardPaymentDetails cardPayment = (ICardPaymentDetails)supplier.RefundDetails;
						cardPayment.CardName = newPayment.CardName;
						cardPayment.CardNumber = newPayment.CardNumber;
						cardPayment.Notes = newPayment.Notes;
						cardPayment.PaymentMethodId = newPayment.PaymentMethodId;
						service.UpdateItem(supplier);
					}
				}
			}
		}
	}
}
