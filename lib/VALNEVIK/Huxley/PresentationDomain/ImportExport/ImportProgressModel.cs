/*
 * The import screen binds to this model: a running import's progress, its results and whether it
 * is still importing. Initialize sets all three together.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.UI.Controllers.ImportExport;

namespace VALNEVIK.Huxley.PresentationDomain.ImportExport
{
    /// <summary>The running import the screen shows: its progress, its results so far and whether it is still importing.</summary>
    public class ImportProgressModel : INotifyPropertyChanged
    {
        private bool _isImporting;

        public event PropertyChangedEventHandler PropertyChanged;

        public IImportProgress Progress { get; private set; }

        public ReadOnlyObservableCollection<IImportResult> Results { get; private set; }

        public bool IsImporting
        {
            get { return _isImporting; }
            set
            {
                _isImporting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsImporting)));
            }
        }

        public void Initialize(IImportProgress progress, ReadOnlyObservableCollection<IImportResult> results)
        {
            Progress = progress;
            Results = results;
            // The import counts as importing only while the status is Created or Processing.
            IsImporting = progress.Status == ImportStatus.Created || progress.Status == ImportStatus.Processing;
            // A null property name signals that every property changed. Progress and Results raise
            // nothing themselves, so this event is what refreshes bindings to them.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
