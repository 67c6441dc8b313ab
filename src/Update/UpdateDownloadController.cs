/*
 * Backs the update download dialog. On initialization it reads the update info and download
 * manager from the entity parameters and wraps the info in a UIUpdateInfo. It relays the manager's
 * progress and completion events to its own delegate fields, and passes cancel requests to the
 * manager.
 */
using System;
using System.Linq;
using System.Net;
using System.ComponentModel;
using AccountRight.UpdateServices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Update;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class UpdateDownloadController : BaseController
    {
        public EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public AsyncCompletedEventHandler DownloadCompleted;

        private DownloadStatusManager _downloadManager;

        public IUIUpdateInfo DataSource { get; set; }

        /// <summary>
        /// Requires initialization to have run, since the manager is assigned only in GetData.
        /// </summary>
        public void CancelButtonClicked()
        {
            _downloadManager.CancelDownload();
        }
       
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            DataSource = new UIUpdateInfo(GetData());
        }
        
        public IUpdateInfo GetData()
        {
            var ei = EntInfo;

            // Exactly two parameters are required, an IUpdateInfo followed by a
            // DownloadStatusManager. Any other shape throws ArgumentNullException, even when
            // nothing is null.
            if (ei.Parameters == null || ei.Parameters.Count() != 2 || !(ei.Parameters[0] is IUpdateInfo) || !(ei.Parameters[1] is DownloadStatusManager))
                throw new ArgumentNullException("EntityInfo must have first parameter as an IUpdateInfo, and second param as download manager");

            this._downloadManager = (DownloadStatusManager)ei.Parameters[1];

            this._downloadManager.DownloadCompleted += _downloadManager_DownloadCompleted;
            this._downloadManager.DownloadProgressChanged += _downloadManager_DownloadProgressChanged;

            return ei.Parameters[0] as IUpdateInfo;
        }

        private void _downloadManager_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress keeps the manager as sender, whereas completion below is re-raised with
            // this controller as sender.
            if (this.DownloadProgressChanged != null)
                this.DownloadProgressChanged(sender, e);
        }

        private void _downloadManager_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (this.DownloadCompleted != null)
                this.DownloadCompleted(this, e);
        }
    }
}
