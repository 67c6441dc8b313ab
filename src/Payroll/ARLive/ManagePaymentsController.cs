/*
 * Lists batch payments for the company file and refreshes the status of those not yet complete.
 * RefreshBatchStatus authenticates and stores the session token on the context's container. A
 * BackgroundWorker then calls GetBatchPaymentStatus off the UI thread, and the completion handler
 * copies the returned statuses onto matching rows in DataList and raises BatchStatusChanged with a
 * label for the outcome. The constructor subscribes to AuthorisePaymentPublishEvent so each
 * published event triggers a background data reset, and Dispose ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    public class ManagePaymentsController : BaseControllerBusinessObject<IBatchPaymentProjection, UIBatchPayment>
    {
        /// <summary>
        /// Label raised through BatchStatusChanged after results from the background refresh have
        /// been applied to the rows.
        /// </summary>
        private const string BatchPaymentStatusUpdated = "Status";
        /// <summary>
        /// Label raised when authentication gives no result or the background refresh fails; a
        /// cancelled refresh raises no label at all.
        /// </summary>
        private const string BatchPaymentStatusNotAvailable = "Status (Update not available)";

        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IEventPublisher _eventPublisher;
        private IAuthenticationLauncher _authenticationLauncher;
        /// <summary>
        /// Subscription made in the constructor and disposed in Dispose; holding it keeps the data
        /// reset handler attached.
        /// </summary>
        private IDisposable _subscription;
        private ILaunchMSuperUtility _launchMSuperUtility;

        public ManagePaymentsController()
            : this(new MessageBoxAlert(), UIContext.EventPublisher)
        {
        }

        /// <summary>
        /// Takes the alert and event publisher as parameters so other implementations can be
        /// supplied; it subscribes to payment authorisation events at once, so the controller
        /// listens from construction until Dispose.
        /// </summary>
        internal ManagePaymentsController(IMessageBoxAlert messageBoxAlert, IEventPublisher eventPublisher)
        {
            _messageBoxAlert = messageBoxAlert;
            _eventPublisher = eventPublisher;
            LoadDataOnBackgroundWorker = true;
            SetupSubscriptions();
        }

        /// <summary>
        /// Hides the base Context with its typed form; the as-cast yields null when the base
        /// context is not an IManagePaymentsContext, and members below that dereference it would
        /// then throw NullReferenceException.
        /// </summary>
        public new IManagePaymentsContext Context
        {
            get
            {
                return base.Context as IManagePaymentsContext;
            }
        }

        /// <summary>
        /// Created on first read from the current Context and its Presenter with the MSuperLogin
        /// OAuth settings; an instance assigned through the setter is used instead.
        /// </summary>
        public IAuthenticationLauncher AuthenticationLauncher
        {
            get { return _authenticationLauncher ?? (_authenticationLauncher = new AuthenticationLauncher(Context, Context.Presenter, OAuthSettings.MSuperLogin)); }
            set { _authenticationLauncher = value; }
        }

        public bool CanLaunchSuper()
        {
            return LaunchMSuperUtility.CheckandLaunchSuper();
        }

        public bool LaunchManagePaymentsList()
        {
            return LaunchMSuperUtility.LaunchManagePaymentsList();
        }

        /// <summary>
        /// Launches the payments list only after CanLaunchSuper returns true; when it returns
        /// false, LaunchManagePaymentsList is not called and false is returned.
        /// </summary>
        public bool TryRedirectToManagePaymentsList()
        {
            var isRedirectionPossible = CanLaunchSuper();
            if (!isRedirectionPossible)
            {
                return false;
            }

            return LaunchManagePaymentsList();
        }

        /// <summary>
        /// Built lazily from Context on first read, like AuthenticationLauncher, unless an instance
        /// is assigned first.
        /// </summary>
        public ILaunchMSuperUtility LaunchMSuperUtility
        {
            get { return _launchMSuperUtility ?? (_launchMSuperUtility = new LaunchMSuperUtility(Context)); }
            set { _launchMSuperUtility = value; }
        }

        #region Overrides

        /// <summary>
        /// Newest batch payments first; payments with the same DateOccurred are ordered by
        /// EventIdentifier, also descending.
        /// </summary>
        protected override IEnumerable<IBatchPaymentProjection> GetDataObjectList()
        {
            return Context.GetNewContainerObject().BatchPayments
                .OrderByDescending(a => a.DateOccurred)
                .ThenByDescending(a => a.EventIdentifier);
        }

        #endregion

        #region Batch Status Events

        private void RaiseBatchStatusChanged(string status)
        {
            // With no subscribers the event field is null, so the status text is dropped rather
            // than throwing.
            if (BatchStatusChanged != null)
                BatchStatusChanged(this, new BatchStatusChangedEventArgs { StatusText = status });
        }

        public event BatchStatusChangedEventHandler BatchStatusChanged;

        #endregion

        public void RefreshBatchStatus()
        {
            var authenticationResult = AuthenticationLauncher.Authenticate();

            // A null result means no session token was obtained, so no background refresh starts
            // and the status is reported as not available.
            if (authenticationResult is null)
            {
                RaiseBatchStatusChanged(BatchPaymentStatusNotAvailable);
                return;
            }

            // The token is stored on the container so GetBatchPaymentStatus, running on the
            // worker, can copy it into the fetch container.
            Context.GetNewContainerObject().AuthenticationToken = authenticationResult.Token.SessionToken;
            RefreshBatchStatusInBackground();
        }

        private void RefreshBatchStatusInBackground()
        {
            // A new worker is made for each refresh, and OnCompletedStatusGet detaches and
            // disposes it, so each refresh owns its own worker.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += DoWorkGetBatchStatus;
            backgroundWorker.RunWorkerCompleted += OnCompletedStatusGet;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.RunWorkerAsync();
        }

        private void DoWorkGetBatchStatus(object sender, DoWorkEventArgs e)
        {
            // Creates the container for the fetch; the returned list becomes e.Result and is read
            // back in OnCompletedStatusGet.
            var containerToFetchBatches = ARLiveDynamicType<IManagePaymentsContainer>.NewInstance();
            e.Result = GetBatchPaymentStatus(containerToFetchBatches);
        }

        /// <summary>
        /// Refreshes the Batch Payments
        /// </summary>
        /// <returns>Complete List of Batch Payment Statuses</returns>
        public IList<IBatchPaymentStatusProjection> GetBatchPaymentStatus(IManagePaymentsContainer containerToFetchBatches)
        {
            // Only batches whose status is not complete are sent for refresh. Cast throws
            // InvalidCastException during the second ToList if a projection does not implement
            // IBatchPaymentStatusProjection.
            var batchPaymentsNotComplete = Context.GetNewContainerObject().BatchPayments
                .Where(p => !p.Status.IsComplete)
                .ToList()
                .Cast<IBatchPaymentStatusProjection>()
                .ToList();

            containerToFetchBatches.BatchPaymentIdsToRefresh = batchPaymentsNotComplete;
            containerToFetchBatches.AuthenticationToken = Context.GetNewContainerObject().AuthenticationToken;

            return Context.GetBatchPaymentStatus(containerToFetchBatches);
        }

        private void OnCompletedStatusGet(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A cancelled run leaves rows unchanged and raises no status event, but the
                // finally block still releases the worker.
                if (e.Cancelled)
                {
                    return;
                }

                // Any exception thrown in DoWorkGetBatchStatus surfaces here; the status is
                // reported as not available whether or not the handler below acts on it.
                if (e.Error != null)
                {
                    HandleHuxleyMPoweredServicesException(e.Error);
                    RaiseBatchStatusChanged(BatchPaymentStatusNotAvailable);
                    return;
                }
                // e.Result is read only when there was no error, because reading it after a failed
                // run rethrows.
                foreach (IBatchPaymentStatusProjection batchPaymentStatusProjection in (IList<IBatchPaymentStatusProjection>)e.Result)
                {
                    var id = batchPaymentStatusProjection.BatchPaymentId;
                    // Statuses are matched to loaded rows by BatchPaymentId; a status for a batch
                    // not in DataList is skipped by the null-conditional call.
                    var batch = DataList.FirstOrDefault(a => a.BatchPaymentId == id);
                    batch?.SetStatus(batchPaymentStatusProjection.Status);
                }
                RaiseBatchStatusChanged(BatchPaymentStatusUpdated);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the handlers are
                // detached and the worker disposed once its work is done.
                if (sender is BackgroundWorker bw)
                {
                    bw.DoWork -= DoWorkGetBatchStatus;
                    bw.RunWorkerCompleted -= OnCompletedStatusGet;
                    bw.Dispose();
                }
            }
        }

        /// <summary>
        /// Only a HuxleyMPoweredServicesException with code MSuperAuthenticationTokenMissing goes
        /// to DefaultExceptionHandler; any other exception is ignored here.
        /// </summary>
        public void HandleHuxleyMPoweredServicesException(Exception e)
        {
            if (e is HuxleyMPoweredServicesException mPoweredEx && mPoweredEx.ExceptionCode == HuxleyBusinessLayerExceptionCode.MSuperAuthenticationTokenMissing)
                new DefaultExceptionHandler(Context, _messageBoxAlert).Handle(mPoweredEx);
        }

        private void SetupSubscriptions()
        {
            IObservable<AuthorisePaymentPublishEvent> authorisePaymentPaymentPublishEvents = _eventPublisher.GetEvent<AuthorisePaymentPublishEvent>();
            // Each published authorisation event triggers InvokeBackgroundResetData; the event
            // payload is not used.
            _subscription = authorisePaymentPaymentPublishEvents.Subscribe(_ => InvokeBackgroundResetData());
        }

        /// <summary>
        /// Ends the authorisation subscription after the base disposal, so later events no longer
        /// reset data on this controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _subscription.Dispose();
        }
    }
}
