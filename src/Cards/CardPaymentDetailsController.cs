/*
 * Handles a supplier's payment details. It keeps the email loaded with the record so that a None
 * remittance method can put it back. It also lists remittance methods with localised text and
 * offers the slot 1 address email as a default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System;
	using System.Collections.Generic;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;
	using VALNEVIK.Huxley.UI.Utilities;

	public class CardPaymentDetailsController : BaseControllerEntity<ICardService, ICard, ISupplier, UISupplierList, UISupplier>
	{
		private string _originalEmail = string.Empty;

		protected override void OnAfterDataRecordLoaded(UISupplier dataRecord)
		{
			// Taken before the base call, so the snapshot holds the value exactly as loaded.
			_originalEmail = dataRecord.PaymentDetails.Email;
			base.OnAfterDataRecordLoaded(dataRecord);
		}

		public List<KeyValuePair<UIDocumentAction, string>>
			GetRemittanceMethodTypeList()
		{
			var list = new List<KeyValuePair<UIDocumentAction, string>>();
			// Every UIDocumentAction value is listed, in ascending numeric order.
			foreach (UIDocumentAction lvl in Enum.GetValues(typeof(UIDocumentAction)))
			{
				list.Add(new KeyValuePair<UIDocumentAction, string>(lvl, lvl.GetLocalisedText(ProductProfile)));
			}

			return list;
		}

		public void UpdateSupplierEmail()
		{
			if (DataRecord == null)
			{
				return;
			}

			// For None remittance, any edit to the email is dropped and the loaded value
			// is put back.
			if (DataRecord.PaymentDetails.RemittanceMethod == UIDocumentAction.None)
			{
				DataRecord.PaymentDetails.Email = _originalEmail;
			}
		}

		public string GetDefaultEmail()
		{
			if (DataRecord == null)
			{
				return string.Empty;
			}

			// Only slot 1 is consulted; a missing address or an empty email yields an empty
			// string.
			var address = DataRecord.GetCardAddressByIndex(1);
			if (address != null && !string.IsNullOrEmpty(address.Email))
			{
				return address.Email;
			}

			return string.Empty;
		}
	}
}
