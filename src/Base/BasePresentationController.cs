/*
 * Base for presentation controllers that keep a bindable data view, load it on a BackgroundWorker
 * and refresh it when business objects change. The view is created and filled lazily on first
 * DataView access, through two methods that derived classes must override. Change notifications
 * that arrive inside an ambient transaction are queued and replayed when it completes, giving at
 * most one refresh per notified type. A finished worker raises LoadCompleted and is disposed,
 * unless a refresh was requested while it ran, in which case it restarts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Transactions;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public class BasePresentationController<IServ> : BaseController, IPresentationController
        where IServ : class, IServiceBase
    {
        /// <summary>
        /// Set when a refresh is requested while the worker is busy; the completion handler clears
        /// it and starts the worker again.
        /// </summary>
        protected bool RunOnCompleted;

        private Type[] notificationTypes;

        /// <summary>
        /// Null until DataView is first read; Cleanup clears and drops it.
        /// </summary>
        protected IBindingListWithBackgroundRefresh _dataView;

        /// <summary>
        /// Holds notifications raised inside an ambient transaction until that transaction
        /// completes.
        /// </summary>
        protected Queue<BusinessObjectChangeNotificationContext> notificationQueue
                    = new Queue<BusinessObjectChangeNotificationContext>();
        
        /// <summary>
        /// Calls InitializeController from the base constructor, so the initialization hooks run
        /// before any derived constructor body executes. Values that a derived constructor body
        /// assigns aren't set yet when those hooks run.
        /// </summary>
        internal BasePresentationController(IUIContext context, params Type[] notificationTypes)
        {
            this.InitializeController(context);
            this.notificationTypes = notificationTypes;
        }
        /// <summary>
        /// True by default, so refreshes run on the BackgroundWorker; false lets derived refresh
        /// logic run on the calling thread.
        /// </summary>
        private bool _useWorker = true;
        
        public bool UseWorker
        {
            get
            {
                return _useWorker;
            }
            set
            {
                _useWorker = value;
            }
        }

        public IBindingList DataView
        {
            get
            {
                // The first read creates the list and starts a refresh. With the worker in use,
                // the list may still be empty when it is returned.
                if (_dataView == null)
                {
                    CreateBindingListObject(); 
                    RefreshDataView();
                }
                return _dataView;
            }
        }

        public bool IsDataViewLoaded => _dataView != null;

        public virtual void CreateBindingListObject()
        {
            throw new NotImplementedException("Please override CreateBindingListObject, you have hit the base");
        }

        public virtual void RefreshDataView()
        {
            throw new NotImplementedException("Please override RefreshDataView, you have hit the base");
        }

        protected virtual void DoWork(System.ComponentModel.DoWorkEventArgs e)
        {

        }

        protected virtual void WorkCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Cancels by default, so HandleNotificatonCallBack doesn't refresh unless a derived class
        /// overrides this and leaves Cancel false.
        /// </summary>
        protected virtual void OnBeforeNotificationRaised(INotificationContext context, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }
        #region Properties
        public event System.EventHandler LoadCompleted;
        private IServ _service;
        
        protected IServ ObjectService
        {
            get
            {
                // Created once through the context on first use and reused afterwards.
                if (_service == null)
                {
                    _service = base.Context.CreateService<IServ>();
                }
                return _service;
            }
        }
        #endregion

        #region Cleanup
        protected override void Cleanup()
        {
            // Drops all LoadCompleted subscribers before tearing down the view and the worker.
            this.LoadCompleted = null;

            if (_dataView != null)
            {
                _dataView.Clear();
                _dataView = null;
            }

            if(_worker != null)
            {
                // A busy worker is asked to cancel. Detaching the handlers means its completion no
                // longer reaches this controller.
                if(_worker.IsBusy)
                {
                    _worker.CancelAsync();
                }
                _worker.DoWork -= _worker_DoWork;
                _worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
                _worker.Dispose();
                _worker = null;
            }
            base.Cleanup();
        }
        private void HandleNotificatonCallBack(INotificationContext context)
        {
            // Inside an ambient transaction the notification is deferred: a completion handler is
            // attached to the current transaction and the context is queued.
            if (Transaction.Current != null)
            {
                Transaction.Current.TransactionCompleted += current_TransactionCompleted;
                notificationQueue.Enqueue(context as BusinessObjectChangeNotificationContext);
            }
            else
            {
                CancelEventArgs ce = new CancelEventArgs(false);
                this.OnBeforeNotificationRaised(context, ce);
                // Refreshes only when the notification isn't cancelled, the view exists, and no
                // queued notification of the same type is still pending. When draining A, A, B,
                // the first A is skipped because another A waits, the second A refreshes, then B
                // refreshes.
                if (!ce.Cancel && _dataView != null && notificationQueue.Count(x => x.NotifiedType == context.NotifiedType) == 0)
                {
                    this.RefreshDataView();
                }
            }
        }
        void current_TransactionCompleted(object sender, TransactionEventArgs e)
        {
            // If another ambient transaction is current when this fires, draining waits for that
            // one to complete.
            if (Transaction.Current != null)
            {
                Transaction.Current.TransactionCompleted += current_TransactionCompleted;
                return;
            }

            // Each item is dequeued before it is handled, so the same-type check in
            // HandleNotificatonCallBack only sees later entries.
            while (notificationQueue.Count > 0)
            {
                this.HandleNotificatonCallBack(notificationQueue.Dequeue());
            }
        }
        #endregion
        #region Worker
        protected BackgroundWorker Worker
        {
            get
            {
                // A fresh worker is created whenever the previous one was disposed after
                // completing.
                if (_worker == null)
                {
                    _worker = new BackgroundWorker();
                    _worker.WorkerSupportsCancellation = true;
                    _worker.DoWork += this._worker_DoWork;
                    _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
                }
                return _worker;
            }
        }
        private void _worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            DoWork(e);
        }
        private void _worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            WorkCompleted(e);
            // A refresh requested during the run restarts the same worker instead of finishing.
            if (RunOnCompleted)
            {
                RunOnCompleted = false;
                _worker.RunWorkerAsync();
            }
            else
            {
                // When the view refreshes its items in the background, raising LoadCompleted is
                // left to the view's own completion signal.
                if (_dataView != null && !_dataView.RefreshItemsInBackground)
                {
                    OnLoadCompleted();
                }
                // The worker is detached and disposed after each finished run; the Worker property
                // builds a new one next time.
                _worker.DoWork -= _worker_DoWork;
                _worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
                _worker.Dispose();
                _worker = null;
            }
        }
        private BackgroundWorker _worker;

        protected void OnLoadCompleted()
        {
            if (LoadCompleted != null)
            {
                // Exceptions from LoadCompleted handlers are caught and discarded, so they don't
                // escape into the worker's completion.
                try
                {
                    LoadCompleted.Invoke(this, EventArgs.Empty);
                }
                catch {}
            }
        }
        #endregion
    }
}
