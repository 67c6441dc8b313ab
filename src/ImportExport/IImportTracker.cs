/*
 * Extends import progress with control of a running import. It is handed the import task and its
 * cancellation source, then receives total count and progress updates with result batches. Callers
 * can cancel, wait, or register an action that receives the task once the import completes.
 * Results are exposed as a read-only observable collection.
 */
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    public interface IImportTracker : IImportProgress
    {
        ReadOnlyObservableCollection<IImportResult> ImportResults { get; }
        byte[] LogFile { get; set; }
        void StartTracking(Task importTask, CancellationTokenSource cancellationSource);
        void CancelImport();
        void AfterImportCompleted(Action<Task> action);
        void WaitForImportToComplete();
        CancellationToken CancellationToken { get; }
        void UpdateTotalCounts(ImportRecordCountingStatus status, int total);
        void UpdateProgress(int currentCount, IEnumerable<IImportResult> results);
    }
    public delegate void ImportProgress(object sender, ImportProgressEventArgs args);
}
