/*
 * Joins the sale event service with IIntBusinessObjectService over sales and the deletion
 * contract, and adds no members.
 */
namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntSaleEventService : ISaleEventService, VALNEVIK.Huxley.API.Services.Core.IIntBusinessObjectService<VALNEVIK.Huxley.API.Entities.ISaleEvent>, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
