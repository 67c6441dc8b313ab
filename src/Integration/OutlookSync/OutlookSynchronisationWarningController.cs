/*
 * Backs the Outlook synchronisation warning view. Opening the settings view passes this controller
 * and the second entry parameter on, and integration failures are reported through an injectable
 * message box alert. It also reports whether online backup and restore is enabled, creating a
 * helper from the context on first use unless one was supplied.
 */
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync
{
    public class OutlookSynchronisationWarningController : BaseController, IOnlineBackupRestoreEnabled
    {
        private readonly IMessageBoxAlert _messageBoxAlert;
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;
        /// <summary>
        /// The parameterless constructor uses a default MessageBoxAlert.
        /// </summary>
        public OutlookSynchronisationWarningController() : this(new MessageBoxAlert())
        {
        }

        public OutlookSynchronisationWarningController(IMessageBoxAlert messageBoxAlert)
        {
            if (messageBoxAlert == null) throw new ArgumentNullException("messageBoxAlert");

            _messageBoxAlert = messageBoxAlert;
        }

        public OutlookSynchronisationWarningController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            if (onlineBackupRestoreHelper == null) throw new ArgumentNullException("onlineBackupRestoreHelper");
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper;
        }

        public void OpenSyncView(ButtonClickedArgs args, IUIViewPresenter uiViewPresenter)
        {
            try
            {
                // EntInfo.Parameters must hold at least two entries, since the second is passed on
                // to the settings view.
                var entityInfo = new EntityInfo(null, null, new object[] { this, EntInfo.Parameters[1] });
                uiViewPresenter.ShowUIView(UIViewType.OutlookSyncSettings, entityInfo);
                // On success the warning form stays open; a HuxleyIntegrationException instead
                // shows an error and closes it.
                args.CloseForm = false;
            }
            catch (HuxleyIntegrationException ex)
            {
                _messageBoxAlert.ShowErrorMessage(ex, true);
                args.CloseForm = true;
            }
        }

        #region Interface Implementations . . .


        public bool IsOnlineBackupRestoreEnabled()
        {
            // Created lazily so the context is available when the helper is first needed.
            if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
            }
            return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }
        #endregion
    }
}
