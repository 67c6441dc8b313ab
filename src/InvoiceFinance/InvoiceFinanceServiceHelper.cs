/*
 * Keeps the most recently fetched invoice finance state for an online company file and announces
 * each update through PropertyChanged. Create replaces the single shared instance and cancels the
 * previous instance's token, so a fetch still running for the old instance drops its result
 * instead of publishing it. UpdateInvoiceFinanceState runs the service call on a thread-pool
 * thread, so DataModel is set and PropertyChanged is raised off the calling thread.
 */
using VALNEVIK.Huxley.API.Entities.InvoiceFinance;
using VALNEVIK.Huxley.API.Services.InvoiceFinance;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System;
using System.ComponentModel;
using System.Threading;

namespace VALNEVIK.Huxley.UI.Controllers.InvoiceFinance
{
    public class InvoiceFinanceServiceHelper : INotifyPropertyChanged
    {
        private static InvoiceFinanceServiceHelper _Instance = null;
        /// <summary>
        /// Null until Create is first called.
        /// </summary>
        public static InvoiceFinanceServiceHelper Instance => _Instance;

        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each instance owns its own token source, which is cancelled only by Clearup when Create
        /// replaces the instance.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public IInvoiceFinanceState DataModel
        {
            get;
            private set;
        }

        private InvoiceFinanceServiceHelper()
        {
        }

        internal static InvoiceFinanceServiceHelper Create()
        {
            _Instance?.Clearup();
            _Instance = new InvoiceFinanceServiceHelper();
            return _Instance;
        }

        private void Clearup()
        {
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Update <see cref="IInvoiceFinanceState"/> asynchronously.
        /// </summary>
        /// <param name="context">The UI context for service invocation.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="sessionToken">The idam session token.</param>
        public void UpdateInvoiceFinanceState(IUIContext context, string userId, string sessionToken)
        {
            // Offline files, and empty session tokens below, leave DataModel unchanged and raise
            // no event.
            if (context.IsOnlineFile)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(sessionToken))
                        {
                            // The context is passed as the work item's state and recovered here.
                            if (o is IUIContext uiContext)
                            {
                                var service = uiContext.CreateService<IInvoiceFinanceService>();
                                var dataModel = service.GetInvoiceFinancialState(sessionToken, userId);
                                // Checked after the service returns, so a replaced instance
                                // discards its result; cancellation does not interrupt the service
                                // call itself.
                                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                                DataModel = dataModel;
                                OnPropertyChanged(nameof(DataModel));
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Operation canceled which means container has been switched, do nothing.
                    }
                    catch (Exception ex)
                    {
                        // Other failures are only logged, and DataModel keeps its previous value.
                        _logger.ErrorException("Call invoice finance service failed.", ex);
                    }
                }, context);
            }
        }


        private void OnPropertyChanged(string propName)
        {
            // Raised on the worker thread that completed the fetch, not on the UI thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
