/*
 * Export criteria carrying both a sale and a purchase register choice.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    public interface IExportStatusCriteria : IExportCriteria
    {
        ExportSaleRegisterType SaleStatus { get; set; }
        ExportPurchaseRegisterType PurchaseStatus { get; set; }
    }
}
