namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	/// <summary>
	/// Lists of the purchases register. None is the first member, so it is the default value.
	/// </summary>
	public enum PurchaseRegisterTypes
	{
		None,
		Quotes,
		Orders,
		Bills,
		BillsPaid,
		Refunds
	}
}
