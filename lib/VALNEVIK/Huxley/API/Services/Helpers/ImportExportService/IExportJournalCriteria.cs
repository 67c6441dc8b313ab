/*
 * Date-bounded export criteria for journals, adding a source journal and receipt and disbursement
 * journal types.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    public interface IExportJournalCriteria : IExportDateCriteria
    {
        SourceJournal SourceJournal { get; set; }
        ReceiptJournalType ReceiptJournalType { get; set; }
        DisbursementJournalType DisbursementJournalType { get; set; }
    }
}
