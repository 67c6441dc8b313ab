/*
 * Holds the shared state of one import: the task and cancellation source given to StartTracking,
 * the counts and results the import reports, and the status. StartTracking must come before
 * CancelImport, AfterImportCompleted or WaitForImportToComplete, because they use those fields.
 * Screens listen on PropertyChanged and on the results collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Follows an import running as a task: its status, counts and results as they arrive, with
    /// property change events for the screen; cancelling asks the task to stop after its record.
    /// </summary>
    public class ImportTracker : IImportTracker
    {
        /// <summary>
        /// Kept private; callers see it only through ImportResults, a read-only wrapper that
        /// reflects each Add.
        /// </summary>
        private readonly ObservableCollection<IImportResult> _results = new ObservableCollection<IImportResult>();
        private Task _importTask;
        private CancellationTokenSource _cancellationSource;
        private ImportStatus _status;

        public ImportTracker()
        {
            ImportResults = new ReadOnlyObservableCollection<IImportResult>(_results);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int ProcessedCount { get; private set; }

        public int TotalCount { get; private set; }

        public ImportRecordCountingStatus CountingStatus { get; private set; }

        public ImportStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public ReadOnlyObservableCollection<IImportResult> ImportResults { get; }

        public byte[] LogFile { get; set; }

        /// <summary>
        /// Before StartTracking, or with no source, this is a token that never cancels.
        /// </summary>
        public CancellationToken CancellationToken => _cancellationSource?.Token ?? CancellationToken.None;

        public void StartTracking(Task importTask, CancellationTokenSource cancellationSource)
        {
            _importTask = importTask;
            _cancellationSource = cancellationSource;
        }

        public void CancelImport()
        {
            // Cancellation is only requested here. Status becomes Cancelled at once, not when the
            // task actually ends.
            _cancellationSource.Cancel();
            Status = ImportStatus.Cancelled;
        }

        public void AfterImportCompleted(Action<Task> action)
        {
            // ContinueWith runs the action whether the task succeeds, fails or is cancelled.
            _importTask.ContinueWith(action);
        }

        public void WaitForImportToComplete()
        {
            // Blocks the caller; a failed import rethrows here wrapped in an AggregateException.
            _importTask.Wait();
        }

        public void UpdateTotalCounts(ImportRecordCountingStatus status, int total)
        {
            CountingStatus = status;
            TotalCount = total;
            // CountingStatus raises no event of its own; listeners learn of it through the
            // TotalCount notice.
            OnPropertyChanged(nameof(TotalCount));
        }

        public void UpdateProgress(int currentCount, IEnumerable<IImportResult> results)
        {
            foreach (var result in results)
            {
                // Results are added before ProcessedCount changes, so a listener on the count
                // already sees them. Each Add also raises its own collection event.
                _results.Add(result);
            }
            ProcessedCount = currentCount;
            OnPropertyChanged(nameof(ProcessedCount));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
