/*
 * Runs the education bank feed import on a BackgroundWorker and exposes progress through bound
 * properties. OnBeforeInitializedController takes the account and file path from the entity
 * parameters and throws if either is missing. The public Import sets a start message and starts
 * the worker. DoWork then runs the internal Import off the UI thread: it reads the file, passes
 * its text and the account id to IBankFeedImportService, and reports 10, 50 and 100 percent along
 * the way. ProgressChanged copies each percentage into ImportProgress. RunWorkerCompleted sets a
 * completion message and passes the ImportBankFeedResult to CloseForm.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Services.BankFeeds.Import;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education
{
    /// <summary>
    /// Outcome handed back to the caller; Message is the text the transaction controller displays
    /// as ImportMessage.
    /// </summary>
    public class ImportBankFeedResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }

    public class ImportBankFeedProgressController : BaseController
    {
        private readonly IImportBankFeedFileHelper _fileImportHelper;
        private readonly ILogger _logger;

        /// <summary>
        /// Uses the real helper and the class logger; the internal constructor lets both be
        /// supplied instead.
        /// </summary>
        public ImportBankFeedProgressController()
            : this(new ImportBankFeedFileHelper(), LogManager.GetCurrentClassLogger())
        {
        }

        /// <summary>
        /// The field initializer runs before the internal constructor body, so the worker exists
        /// when its handlers are attached.
        /// </summary>
        private readonly BackgroundWorker _importWorker = new BackgroundWorker();

        internal ImportBankFeedProgressController(IImportBankFeedFileHelper fileImportHelper, ILogger logger)
        {
            _logger = logger;
            _fileImportHelper = fileImportHelper;
            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true.
            _importWorker.WorkerReportsProgress = true;
            _importWorker.WorkerSupportsCancellation = true;
            _importWorker.DoWork += _importWorker_DoWork;
            _importWorker.ProgressChanged += _importWorker_ProgressChanged;
            _importWorker.RunWorkerCompleted += _importWorker_RunWorkerCompleted;
        }
        
        protected override void OnBeforeInitializedController()
        {
            // Parameter 0 must be the account and parameter 1 a non-empty path. An
            // ArgumentException here stops initialization before any import can start.
            Account = EntInfo.GetParameter<UIAccountLookup>(0);
            if (Account == null)
            {
                throw new ArgumentException("Expecting parameter[0] as Account for processing");
            }

            FilePath = EntInfo.GetParameter<string>(1);
            if (string.IsNullOrEmpty(FilePath))
            {
                throw new ArgumentException("Expecting parameter[1] as FilePath for processing");
            }
        }

        public UIAccountLookup Account { get; private set; }
        public string FilePath { get; private set; }
        private int _importProgress;
        public int ImportProgress
        {
            get => _importProgress;
            set
            {
                _importProgress = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => ImportProgress));
            }
        }

        private string _progressMessage;
        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                _progressMessage = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => ProgressMessage));
            }
        }

        public Action<object> CloseForm { get; set; }

        /// <summary>
        /// Every exception is caught, so the worker completes with a result rather than an error.
        /// Validation failures add the parsed error summary to the message. Other failures are
        /// logged and get only the generic text.
        /// </summary>
        internal ImportBankFeedResult Import(Action<int> reportProgressAction)
        {
            try
            {
                reportProgressAction(10);
                // An empty string comes back when the file is missing or the path has no file or
                // directory part, and that empty text is still passed to the service.
                var fileContent = ReadContent(FilePath);
                
                reportProgressAction(50);
                ((IServiceCreator)Context).CreateService<IBankFeedImportService>(false).Import(Account.Id, fileContent);

                reportProgressAction(100);
                // Sleeps on the worker thread, so the full bar stays visible for half a second
                // before the completion handler runs.
                Thread.Sleep(500);
                
                return new ImportBankFeedResult
                {
                    IsSuccess = true,
                    Message = "Import successful."
                };
            }
            catch (HuxleyValidationException ex)
            {
                return new ImportBankFeedResult
                {
                    IsSuccess = false,
                    Message = "Import not successful." + Environment.NewLine + _fileImportHelper.ParseValidation(ex)
                };
            }
            catch (Exception ex)
            {
                _logger.LogException(LogLevel.Error, "Education bank feed failed", ex);
                return new ImportBankFeedResult
                {
                    IsSuccess = false,
                    Message = "Import not successful."
                };
            }
        }

        /// <summary>
        /// Path.GetFileName is empty for a path ending in a separator. Path.GetDirectoryName is
        /// empty for a bare name, so "feed.csv" returns empty content even when that file exists in
        /// the current directory.
        /// </summary>
        private string ReadContent(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }

            var filename = Path.GetFileName(filePath);
            var path = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(filePath);
        }
        
        #region "Background process"

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context that started it. A null
        /// CloseForm means no one is told of the result.
        /// </summary>
        private void _importWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProgressMessage =  "Import completed.";

            if (CloseForm != null)
            {
                CloseForm(e.Result);
            }
        }

        private void _importWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ImportProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on a pool thread; the callback goes through ReportProgress so ImportProgress is set
        /// in ProgressChanged, not from this thread.
        /// </summary>
        private void _importWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = Import((percent) =>
            {
                _importWorker.ReportProgress(percent);
            });
        }

        public void Import()
        {
            ProgressMessage = "Start Importing, this might take a while...";
            // RunWorkerAsync throws InvalidOperationException if called again while the worker is
            // still busy.
            _importWorker.RunWorkerAsync();
        }
        #endregion
    }
}
