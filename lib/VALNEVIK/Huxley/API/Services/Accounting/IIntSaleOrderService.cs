/*
 * Joins the sale order service with IIntBusinessObjectService over orders and the deletion
 * contract, and adds no members.
 */
namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntSaleOrderService : ISaleOrderService, VALNEVIK.Huxley.API.Services.Core.IIntBusinessObjectService<VALNEVIK.Huxley.API.Entities.ISaleOrder>, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
