/*
 * Item and Purchase alias Bill at 0, so Order is 1 while PurchaseOrder is 5.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum PurchaseRegisterType
    {
        Bill,
        Item = Bill,
        Order,
        Quote,
        Receipt,
        PurchaseInvoice,
        PurchaseOrder,
        Purchase = Bill
    }
}
