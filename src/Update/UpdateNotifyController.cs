/*
 * Backs the update notification dialog. It takes the update info and update context from entity
 * parameters 0 and 1, exposes the info's HTML for a browser, and decides whether the update can be
 * applied now.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Update;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Update;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class UpdateNotifyController : BaseController
    {
        private bool? _canUpdateNow;

        public IUIUpdateInfo DataSource { get; set; }
        public IUpdateContext UpdateContext { get; set; }

        public string GetHtmlForBrowser()
        {
            return this.DataSource.HTMLForNotificationWindowDetail;
        }

        public bool CanUpdateNow
        {
            // Computed once and cached. It is true when the context is not a network remote
            // server; otherwise it reflects whether the server already has the new version. The ||
            // skips the server query in the first case.
            get { return _canUpdateNow ?? (_canUpdateNow = !UpdateContext.IsNetworkRemoteServer() || IsVersionToUpdateInstalledInServer()).Value; }
        }

        #region Private Methods

        private bool IsVersionToUpdateInstalledInServer()
        {
            var versionToUpdate = true;
            try
            {
                var serverInfo = UpdateContext.GetServerLocatorInformation();
                var newVersion = Version.Parse(DataSource.NewVersionDetailText);
                var installedServerVersions = Context.GetInstalledServersVersions(serverInfo.ServerName, serverInfo.PortNumber);

                // Only major and minor are compared, so a new version 5.2.1 matches an installed
                // 5.2.0 but not 5.3.0.
                versionToUpdate = installedServerVersions.Any(v => v.Major == newVersion.Major && v.Minor == newVersion.Minor);
            }
            catch
            {
                /* Any exception more than likely means we couldn't connect to the remote server, except to tell the user to update */
            }
            // Stays true when any step throws, including Version.Parse on malformed text.
            return versionToUpdate;
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            DataSource = new UIUpdateInfo(GetData<IUpdateInfo>(0));
            UpdateContext = GetData<IUpdateContext>(1);
        }

        private T GetData<T>(int index)
        {
            var result = EntInfo.GetParameter<T>(index);

            // For reference types default(T) is null, so a missing parameter throws. For value
            // types the default value itself would also throw.
            if (Equals(result, default(T)))
                throw new ArgumentNullException(string.Format("EntityInfo must have a parameter[{0}] as an {1}", index, typeof(T).Name));

            return result;
        }

        #endregion
    }
}
