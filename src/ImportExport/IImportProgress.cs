/*
 * Defines import status and record-counting enums, plus a progress contract that raises property
 * change notifications. It exposes processed and total counts, the status, and the counting
 * status. Status is the only member with a setter.
 */
using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    public enum ImportStatus
    {
        Preparing,
        Processing,
        Cancelled,
        Completed,
        Failed,
        Created
    }
    public enum ImportRecordCountingStatus
    {
        NotSet,
        LineCount,
        Counting,
        Counted
    }
    public interface IImportProgress : INotifyPropertyChanged
    {
        int ProcessedCount { get; }
        int TotalCount { get; }
        ImportStatus Status { get; set; }
        ImportRecordCountingStatus CountingStatus { get; }
    }
}
