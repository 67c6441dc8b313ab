namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>
    /// Which open purchase orders are printed: every order still to be billed, those still to be
    /// delivered (due today or later) or those behind (past their due date).
    /// </summary>
    public enum PurchaseType
    {
        OrderToBeBilled,
        OrderToBeDelivered,
        OrderBehind
    }
}
