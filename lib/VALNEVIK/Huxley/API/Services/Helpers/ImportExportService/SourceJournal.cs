namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>The journal whose transactions a journal export takes.</summary>
    public enum SourceJournal
    {
        GeneralJournal,
        CashBook,
        Invoices,
        CashDisbursements,
        CashReceipts,
        BillsAndOnlineBanking,
        Timesheets
    }
}
