namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which receipts a cash receipts journal export takes.</summary>
    public enum ReceiptJournalType
    {
        None,
        CashSales,
        CustomerReceipts,
        RefundsAndInvoiceSettlements
    }
}
