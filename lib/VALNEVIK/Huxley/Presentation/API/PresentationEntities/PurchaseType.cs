namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>
    /// Which purchases are printed: open purchase orders (every order still to be billed, those
    /// still to be delivered, due today or later, or those behind their due date), or by kind of
    /// form: bills still owed, orders, or quotes (the item form).
    /// </summary>
    public enum PurchaseType
    {
        OrderToBeBilled,
        OrderToBeDelivered,
        OrderBehind,
        Bill,
        Order,
        Item,
        Service,
        Both
    }
}
