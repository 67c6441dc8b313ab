/*
 * Declares settable flags recording which invoice fields were pre-filled and whether the user then
 * changed them.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public interface IPreFillFieldIndicatorState
	{
		/// <summary>
		/// This flag and each Has/HaveChanged pair are independent booleans. That covers five
		/// pairs; the payment URL has only a Has flag.
		/// </summary>
		bool PreFillCheckPerformed { get; set; }
		bool HasPreFilledSupplier { get; set; }
		bool HaveChangedPreFilledSupplier { get; set; }
		bool HasPreFilledTaxInclusive { get; set; }
		bool HaveChangedPreFilledTaxInclusive { get; set; }
		bool HasPreFilledInvoiceDate { get; set; }
		bool HaveChangedPreFilledInvoiceDate { get; set; }
		bool HasPreFilledInvoiceNumber { get; set; }
		bool HaveChangedPreFilledInvoiceNumber { get; set; }
		bool HasPreFilledInvoiceComment { get; set; }
		bool HaveChangedPreFilledInvoiceComment { get; set; }
		bool HasPreFilledPaymentUrl { get; set; }
	}
}
