/*
 * Edits a supplier's refund payment details. GetDataObject returns the refund details of a new
 * supplier from the card service and caches both objects. After the record loads, the payment
 * method and notes are copied from the UISupplier passed as the first screen parameter. For credit
 * or debit methods the card number and name are copied too, but only when both the source and the
 * target are card payment details.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	public class SupplierRefundDetailsController : BaseControllerBusinessObject<ICardService, IPaymentDetails, UIPaymentDetails>
	{
		#region Private Fields
		private UISupplier _supplierParameter;
		private ISupplier _supplier;
		private IPaymentDetails _refundDetails;
		#endregion

		#region Public Properties
		public UISupplier SupplierParameter
		{
			get
			{
				// Resolved lazily from the first screen parameter. A parameter that is not a
				// UISupplier leaves it null, and the lookup then repeats on later reads.
				if (_supplierParameter == null)
				{
					if (this.EntInfo.Parameters.Count() > 0)
					{
						_supplierParameter = this.EntInfo.Parameters[0] as UISupplier;
					}
				}

				return _supplierParameter;
			}
		}
		#endregion

		protected override void OnAfterDataRecordLoaded(UIPaymentDetails dataRecord)
		{
			// The branch runs only while the field is still null; inside it the property read
			// fills the field, so the copy happens once at most. Without a supplier nothing is copied.
			if (_supplierParameter == null && SupplierParameter != null)
			{
				dataRecord.PaymentMethod = SupplierParameter.RefundDetails.PaymentMethod;
				dataRecord.Notes = SupplierParameter.RefundDetails.Notes;
				if (dataRecord.PaymentMethod != null)
				{
					// Card number and name are copied only for credit and debit methods.
					if (dataRecord.PaymentMethod.MethodType == PaymentType.Credit ||
						dataRecord.PaymentMethod.MethodType == PaymentType.Debit)
					{
						var sourceCardPaymentDetails = SupplierParameter.RefundDetails.BusinessObject as ICardPaymentDetails;
						if (sourceCardPaymentDetails != null)
						{
							var targetCardPaymentDetails = dataRecord.BusinessObject as ICardPaymentDetails;
							if (targetCardPaymentDetails != null)
							{
								targetCardPaymentDetails.CardNumber = sourceCardPaymentDetails.CardNumber;
								targetCardPaymentDetails.CardName = sourceCardPaymentDetails.CardName;
							}
						}
					}
				}
			}
		}

		#region BaseControllerBusinessObject Members
		public override IPaymentDetails GetDataObject()
		{
			if (_refundDetails == null)
			{
				// The supplier is cached once the service returns one, so later calls reuse it.
				if (_supplier == null)
				{
					_supplier = this.ObjectService.GetNewSupplier();
				}
				
				if (_supplier != null)
				{
					_refundDetails = _supplier.RefundDetails;
				}
			}

			return _refundDetails;
		}
		#endregion
	}
}
