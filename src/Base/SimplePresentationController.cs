/*
 * Presentation controller whose data view is a UIObjectBindingList of UI objects wrapping PObj
 * items. A refresh runs DoWork either on the base class's BackgroundWorker or synchronously.
 * WorkCompleted then loads the resulting PObj sequence into the list, in the background when the
 * sequence is large and that mode is on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public class SimplePresentationController<IServ, UIObj, PObj> : BasePresentationController<IServ> where IServ : class, IServiceBase where UIObj : class, IUIObject where PObj : class
    {
        public System.EventHandler BackgroundRefreshViewCompeleted;

        internal SimplePresentationController(IUIContext context, params System.Type[] notificationTypes)
            : base(context, notificationTypes)
        {
            // Background refresh for large views starts off, and its setter is private. A result
            // of LargeDataSize items or more counts as large, 10 by default.
            this.RefreshLargeDataViewInBackground = false;
            this.LargeDataSize = 10;
        }

        public override void  CreateBindingListObject()
        {
 	         // Starts with no items; the list gets this controller's context.
 	         _dataView = new UIObjectBindingList<UIObj, PObj>(null, this.Context);
        }
        public bool RefreshLargeDataViewInBackground { get; private set; }
        
        public int LargeDataSize { get; set; }
        public UIObjectBindingList<UIObj, PObj> UIObjectDataView
        {
            get { return _dataView as UIObjectBindingList<UIObj, PObj>; }
        }

        public override void RefreshDataView()
        {
            if (_dataView != null)
            {
                if (this.UseWorker)
                {
                    // A running refresh is cancelled and a rerun is flagged, so only the latest
                    // request delivers data.
                    if (this.Worker.IsBusy)
                    {
                        this.RunOnCompleted = true;
                        this.Worker.CancelAsync();
                    }
                    else
                    {
                        this.Worker.RunWorkerAsync();
                    }
                }
                else
                {
                    // Runs on the calling thread and builds the completion args by hand. This path
                    // skips the base worker's completion handler, so neither a rerun nor
                    // LoadCompleted comes from it.
                    DoWorkEventArgs doe = new DoWorkEventArgs(null);
                    DoWork(doe);
                    RunWorkerCompletedEventArgs rwce = new RunWorkerCompletedEventArgs(doe.Result, null, doe.Cancel);
                    WorkCompleted(rwce);
                }
            }
        }
        private void ViewRefreshed(object sender, System.EventArgs e)
        {
            this.OnLoadCompleted();
        }
        protected override void WorkCompleted(RunWorkerCompletedEventArgs e)
        {
            if (_dataView != null)
            {
                if (!e.Cancelled)
                {
                    // DoWork is expected to put an IEnumerable<PObj> in Result; any other result
                    // leaves the list unchanged.
                    IEnumerable<PObj> toRefresh = e.Result as IEnumerable<PObj>;
                    if (toRefresh != null)
                    {
                        // For example, with LargeDataSize 10 and background mode on, 12 items
                        // refresh in the background and LoadCompleted comes from ViewRefreshed,
                        // while 5 items refresh directly.
                        if (this.RefreshLargeDataViewInBackground && toRefresh.Count() >= this.LargeDataSize)
                        {
                            // The handler is attached once and kept for later refreshes.
                            if (this.BackgroundRefreshViewCompeleted == null)
                            {
                                this.BackgroundRefreshViewCompeleted = ViewRefreshed;
                                this.UIObjectDataView.BackgroundRefreshCompleted += this.BackgroundRefreshViewCompeleted;
                            }
                            this.UIObjectDataView.RefreshItemsInBackground = true;
                        }
                        else
                        {
                            this.UIObjectDataView.RefreshItemsInBackground = false;
                        }
                        this.UIObjectDataView.RefreshItems(toRefresh);
                    }
                }
            }
            else if (!e.Cancelled && this.UIObjectDataView != null)
            {
                this.UIObjectDataView.Clear();
                this.UIObjectDataView.InvokeListChanged();
            }
        }
        protected override void Cleanup()
        {
            // Unsubscribes before base.Cleanup clears and nulls the view, after which
            // UIObjectDataView would be null.
            if (this.UIObjectDataView != null)
            {
                this.UIObjectDataView.BackgroundRefreshCompleted -= this.BackgroundRefreshViewCompeleted;
            }
            base.Cleanup();
        }
    }
}
