/*
 * Read through IExportStatusCriteria.SaleStatus; AllSales is member zero, so an unset status is
 * AllSales.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which sales an export takes.</summary>
    public enum ExportSaleRegisterType
    {
        AllSales,
        PLTimesheetsSales,
        PLSales,
        PLSalesOrders,
        PLQuotes,
        RetailSaleOrders,
        RetailOutstandingSaleOrders
    }
}
