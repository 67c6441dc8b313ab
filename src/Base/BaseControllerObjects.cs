using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Exception = System.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>
    /// Use this controller when the class deriving form the UIModelList is public
    /// eg TUIEnt: class, IUIEntity
    /// </summary>
    /// <typeparam name="TServ">Service Interface, e.g. IGeneralLedger</typeparam>
    /// <typeparam name="TPubBusObj">Business Object Interface, e.g IGeneralLedgerAccount</typeparam>
    /// <typeparam name="TUIEnt">The Model Facade Object e.g. UIGeneralLedgerAccount</typeparam>
    public abstract class BaseControllerObjects<TServ, TPubBusObj, TUIEnt> :
        BaseControllerObjects<TServ, TPubBusObj, UIModelList<TUIEnt, TPubBusObj>, TUIEnt>
        where TPubBusObj : class
        where TUIEnt : class, IUIObject<TPubBusObj>
        where TServ : class, IServiceBase
    {
    }

    /// <summary>
	/// Provides a base class for controlling Lists of business objects
	/// For example Lists of business objects like SalesInvoice, StockItem
	/// </summary>
	/// <typeparam name="IServ">Service Interface, e.g. IObjectManager</typeparam>
	/// <typeparam name="IPubBusObj">Business Object Interface, e.g. IStockItem</typeparam>
	/// <typeparam name="UIEntList">UI Facade Business Object List, e.g. VALNEVIK.Huxley.UI.Model.Facades.ObjectManagement.UIItemList</typeparam>
    /// <typeparam name="UIEnt">The Model Facade Object e.g. UIItem</typeparam>
	public abstract class BaseControllerObjects<IServ, IPubBusObj, UIEntList, UIEnt>
		: BaseController, IControllerObjects<UIEntList, UIEnt>
		where UIEntList : class, IUIModelList<UIEnt, IPubBusObj> 
        where UIEnt : class, IUIObject<IPubBusObj>
        where IPubBusObj : class
        where IServ : class, IServiceBase
	{
		#region background worker
        /// <summary>
        /// Public entry point that lets a list built elsewhere replace the controller's list
        /// without starting a load.
        /// </summary>
        public void InvokeInjectDataList(IUIModelList dataList)
        {
            InjectDataList(dataList);
        }
        /// <summary>
        /// Loaded means a list instance exists, not that its rows have arrived. With background
        /// loading the list stays empty until the worker finishes.
        /// </summary>
        public bool IsDataListLoaded { get { return (_dataList != null); } }
        /// <summary>
        /// Populates the DataList horizontally 
        /// </summary>
        private void InjectDataList(IUIModelList dataList)
        {
            // A list of any other type becomes null through the as cast, which leaves
            // IsDataListLoaded false.
            _dataList = dataList as UIEntList;
            SetupUIModel(_dataList);
        }

        private UIEntList _dataList;
        private bool _createdDataList; //do we need to dispose of the list we constructed and populated
        public UIEntList DataList
        {
            get
            {
                // The list is built on first access and filling starts at once. _createdDataList
                // marks it as owned, so Cleanup cleans it up. With background loading the list is
                // returned before its rows arrive.
                if (IsDataListLoaded) return _dataList;
                var dataList = this.ConstructUIModelList<IPubBusObj, UIEntList, UIEnt>();
                InvokeInjectDataList(dataList);
                _createdDataList = true;
                LoadDataIntoList();
                return _dataList;
            }
        }

        protected virtual IEnumerable<IPubBusObj> GetDataObjectList()
        {
            // Derived controllers that use DataList must override this. The base throws
            // NotSupportedException, which reaches subscribers through OnDataListLoadFailed.
            throw new NotSupportedException();
        }

        protected virtual void OnAfterDataListLoaded(UIEntList list)
        {
            
        }

        protected void LoadDataIntoList()
        {
            if (LoadDataOnBackgroundWorker)
            {
                //If worker is doing work then we wait for it to finish
                WorkStarting();                
                // A running load is cancelled and flagged to restart once it completes, so only
                // one worker runs and the latest request wins. Cancellation is only a request,
                // because DoWork never checks it.
                if (Worker.IsBusy)
                {                  
                    
                    _runOnCompleted = true;
                    Worker.CancelAsync();   
                }
                else
                {
                    
                    Worker.RunWorkerAsync();
                }

            }
            else
            {
                // The synchronous path wraps the result or the exception in the same
                // completed-args type as the worker, so WorkCompleted handles both paths alike.
                WorkStarting();                

                var e = new DoWorkEventArgs(null);
                RunWorkerCompletedEventArgs ex;
                try
                {
                    DoWork(e);
                    ex = new RunWorkerCompletedEventArgs(e.Result, null, e.Cancel);
                }
                catch (Exception exc)
                {
                    ex = new RunWorkerCompletedEventArgs(e.Result, exc, e.Cancel);
                }
                WorkCompleted(ex);
            }
        }
        public bool LoadDataOnBackgroundWorker { get; set; }

        public event EventHandler OnDataListLoadCompleted;
        public event EventHandler OnDataListLoading;

        public delegate void DataListEventHandler(object sender, ErrorEventArgs args);
        
        public event DataListEventHandler OnDataListLoadFailed;

        private BackgroundWorker _backGroundWorker;
        private BackgroundWorker Worker
        {
            get
            {
                if (_backGroundWorker != null) return _backGroundWorker;

                _backGroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                _backGroundWorker.DoWork += _worker_DoWork;
                _backGroundWorker.RunWorkerCompleted += _worker_RunWorkerCompleted;
                return _backGroundWorker;
            }
        }
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            DoWork(e);
        }
        /// <summary>
        /// Exceptions propagate while the controller is live. After Disposed an empty result is
        /// returned instead, so a closed form is not sent an error.
        /// </summary>
        protected void DoWork(DoWorkEventArgs e)
        {
            
            try
            {
                var rt = GetDataObjectList();
               
                e.Result = rt;
            }
            catch(Exception)
            {
                if (!Disposed)
                    throw;

                //Only throw an exception if the Disposed was not invoked  ie someone called this.LoadData
                //Because of this we do this work in a background thread
                //Otherwise if the form is closed while the query is run we will get an error.
                //Obviously since the controller has been "disposed" we do not want to update the
                // gui datasource below
                e.Result = Enumerable.Empty<IPubBusObj>();
            }
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WorkCompleted(e);
            if (_backGroundWorker == null) return;

            _backGroundWorker.DoWork -= _worker_DoWork;
            _backGroundWorker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
            _backGroundWorker.Dispose();
            _backGroundWorker = null;

            // A load superseded by a newer request (DoWork never stops for the cancel, so it
            // completes with its old rows) restarts on a new worker once this one is gone.
            if (_runOnCompleted)
            {
                _runOnCompleted = false;
                Worker.RunWorkerAsync();
            }
        }

        private bool _runOnCompleted;
        protected void WorkStarting()
        {
            if (OnDataListLoading != null)
                OnDataListLoading(this, EventArgs.Empty);
        }
        protected virtual void WorkCompleted(RunWorkerCompletedEventArgs e)
        {
            // On error the list is left as it is. Load-completed still fires after load-failed.
            if (e.Error != null)
            {
                InvokeOnDataListLoadFailed(e.Error);
            }
            else
            {
                // Results that arrive after ResetData has dropped the list are discarded.
                if (IsDataListLoaded)
                {
                    var resultObj = e.Result as IEnumerable<IPubBusObj>;
                    if (resultObj != null)
                    {
                        DataList.ReloadItems(resultObj);
                        OnAfterDataListLoaded(_dataList);
                    }
                    //if its null and its not cancellled we want to re-assign anyway
                    else if(!e.Cancelled)
                    {
                        // A null result from a load that was not cancelled clears the list, so
                        // stale rows do not remain.
                        _dataList.Clear();
                        _dataList.InvokeListChanged();
                        OnAfterDataListLoaded(_dataList);
                    }
                }
                
            }
            // Raised on every completion, including failure and cancellation.
            InvokeOnDataListLoadCompleted();
        }
        protected void InvokeOnDataListLoadCompleted()
        {
            if (OnDataListLoadCompleted != null)
                OnDataListLoadCompleted(this, EventArgs.Empty);
        }
        protected void InvokeOnDataListLoadFailed(Exception e)
        {
            if (OnDataListLoadFailed == null) return;
            var args = new ErrorEventArgs(e);
            OnDataListLoadFailed(this, args);
        }

        public IUIModelList GetDataList()
        {
            return DataList;
            
        }
        #endregion

        #region IControllerObjects Members


        public void ResetData()
        {
            OnResetData(false);
        }

        public void ResetData(bool repopulateOnly)
        {
            OnResetData(repopulateOnly);
        }
        public void InvokeBackgroundResetData()
        {
            ResetData(true);
        }

        #endregion

        #region Overrides of BaseController
        protected virtual IServ ObjectService
        {
            get
            {
                return Context.CreateService<IServ>(false);
            }
        }
        protected bool OnResetDataSuppressResetContextContainer { get; set; }
        /// <summary>
        /// With repopulateOnly false the list is cleaned up and dropped, and the next DataList
        /// access rebuilds it. With true the same instance, and its bindings, is kept and its rows
        /// are reloaded.
        /// </summary>
        protected virtual void OnResetData(bool repopulateOnly)
        {
            // The context container is reset first in both modes, unless a derived controller
            // suppresses it.
            if (!OnResetDataSuppressResetContextContainer)
            {
                var context = Context as IUIContainerContext;
                if(context != null)
                {                    
                        context.ResetContainer();
                }
            }

            if (!repopulateOnly)
            {
                _dataList?.Cleanup();
                _dataList = default(UIEntList);
                _createdDataList = false;
            }
            else if(IsDataListLoaded)
            {
                //inject blank item in the controller
                _dataList.ResetList();
                LoadDataIntoList();
            }
        }

        protected override void Cleanup()
        {
            // Only lists this controller built are cleaned up. Injected lists belong to whoever
            // supplied them.
            if (_createdDataList &&
                IsDataListLoaded)
            {
                DataList.Cleanup();
            }
            if (_backGroundWorker != null)
            {
                _backGroundWorker.DoWork -= _worker_DoWork;
                _backGroundWorker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
                _backGroundWorker.Dispose();
            }
            // Event handlers are cleared so the controller no longer holds references to its
            // subscribers.
            OnDataListLoading = null;
            OnDataListLoadCompleted = null;
            OnDataListLoadFailed = null;
            base.Cleanup();
        }

        #endregion

    }

}
