namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>Spreads a supplier payment over the open bills of the payment.</summary>
    public interface IUIPayBillEventHelper
    {
        /// <summary>Pays in full the first open bill owing exactly the amount paid; its line's index, or null when none owes it.</summary>
        int? ApplyExactAmountToBill(UIPayBillEvent payBill);
        /// <summary>Applies the amount to the open bills, oldest first; what is left over.</summary>
        decimal AutoApplyPaymentsOnPurchase(UIPayBillEvent payBill, decimal amount);
        decimal AutoApplyPaymentsOnPurchaseForeign(UIPayBillEvent payBill, decimal amount);
    }
}
