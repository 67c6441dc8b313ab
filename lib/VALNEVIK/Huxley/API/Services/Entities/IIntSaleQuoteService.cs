/*
 * Joins the sale quote service with IIntBusinessObjectService over quotes and the deletion
 * contract, and adds no members.
 */
namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IIntSaleQuoteService : ISaleQuoteService, VALNEVIK.Huxley.API.Services.Core.IIntBusinessObjectService<VALNEVIK.Huxley.API.Entities.ISaleQuote>, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
