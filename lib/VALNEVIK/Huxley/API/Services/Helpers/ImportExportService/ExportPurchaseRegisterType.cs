/*
 * Read through IExportStatusCriteria.PurchaseStatus; AllPurchases, the first member, is zero and
 * so the default.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which purchases an export takes.</summary>
    public enum ExportPurchaseRegisterType
    {
        AllPurchases,
        PLBillsAndBO,
        PLPurchaseOrders,
        RetailPurchaseOrders,
        RetailOutstandingPurchaseOrders,
        RetailBills,
        RetailOpenBills
    }
}
