/*
 * Declares the saved-invoice values a sales form needs for printing and email, plus setting a
 * document action.
 */
using System;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public interface ISalesControllerPrint : IController
	{
		int SavedId { get; }
		int SavedCardId { get; }
		string SavedEventId { get; }
		/// <summary>
		/// Named SavedUId here. The purchase print interface uses SavedUid.
		/// </summary>
		System.Guid SavedUId { get; }

		LayoutType SavedLayoutType { get; }

		FormInvoiceStatus FormInvoiceStatus { get; }

		string CustomerFormName { get; }
		ICustomEmailContent CustomEmailContent { get; }
		/// <summary>
		/// Nullable, so a saved invoice can have no online payment method.
		/// </summary>
		int? OnlinePaymentMethod { get; }
		/// <summary>
		/// Untyped object, so callers must cast it to use it.
		/// </summary>
		object LastSalesSaved { get; }

		/// <summary>
		/// Takes the sale id explicitly.
		/// </summary>
		void SetDocumentAction(DocumentAction documentAction, int saleId);
	}
}
