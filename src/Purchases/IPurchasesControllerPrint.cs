/*
 * Declares the saved-transaction values a purchase form needs for printing, plus setting a
 * document action.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public interface IPurchasesControllerPrint : IController
	{
		/// <summary>
		/// Each Saved member is read-only, so printing code reads values but never sets them here.
		/// </summary>
		int SavedId { get; }
		int SavedCardId { get; }
		string SavedEventId { get; }
		LayoutType SavedLayoutType { get; }

		FormPurchaseStatus FormPurchaseStatus { get; }

		string SupplierFormName { get; }

		System.Guid SavedUid { get; }

		/// <summary>
		/// Takes the purchase id explicitly, rather than using SavedId.
		/// </summary>
		void SetDocumentAction(DocumentAction documentAction, int purchaseId);
	}
}
