/*
 * SaleInvoice, Sale and SaleEvent alias Sales at 0; SaleOrder aliases Order at 1.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum SaleRegisterType
    {
        Sales,
        SaleInvoice = Sales,
        Order,
        Quote,
        Sale = Sales,
        SaleEvent = Sales,
        SaleOrder = Order
    }
}
