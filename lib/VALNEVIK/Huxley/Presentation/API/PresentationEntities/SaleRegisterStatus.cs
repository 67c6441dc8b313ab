/*
 * Open aliases OpenInvoice at 0; Order is 2 and Quote is 3.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum SaleRegisterStatus
    {
        OpenInvoice,
        ClosedInvoice,
        Order,
        Quote,
        Open = OpenInvoice
    }
}
