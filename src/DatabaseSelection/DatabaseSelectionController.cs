/*
 * Holds the server and database choice for a selection view. A caller sets SelectedServer, which
 * moves the PasswordReset subscription from the old server's remote connection manager to the new
 * one and raises ServerChanged, and then reads Databases. For a remote server, Databases is listed
 * only if RequiresRemoteLoginPassword is false. That property queries the server once per
 * selection and caches the answer in two flags, which a password reset overrides. A single boolean
 * parameter passed at initialisation sets OpenImportAssistApplication.
 */
#region Using Directives . . .
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace VALNEVIK.Huxley.UI.Controllers.DatabaseSelection
{
    /// <summary>
    /// Provides methods and properties to select a database from a list of VALNEVIK Server databases.
    /// </summary>
    public class DatabaseSelectionController : BaseController
    {
        #region Class Variables . . .
        /// <summary>
        /// Cache flags for RequiresRemoteLoginPassword. The tested flag is cleared whenever a
        /// remote server is selected and set once the answer is known, so the remote query runs at
        /// most once per selection.
        /// </summary>
        private bool _remoteLoginTested;
        private bool _requiresRemoteLogin;
        private IList<UIHuxleyServer> _servers;
        private UIHuxleyServer _selectedServer;
        #endregion

        #region Properties . . .

        private bool _localServersOnly = true;
        public bool LocalServersOnly
        {
            get { return _localServersOnly; }
            set
            {
                // Only a real change drops the stored server list, so assigning the same value
                // keeps it.
                if (_localServersOnly != value)
                {
                    _localServersOnly = value;
                    _servers = null;
                }
            }
        }

        public IList<UIHuxleyServer> Servers
        {
            get
            {
                return _servers;
            }

        }

        public bool RequiresRemoteLoginPassword
        {
            get
            {
                // No selection or a local server never needs a password. For a remote server the
                // connection manager is asked once, and the answer is reused until the next
                // selection or a password reset.
                if (_selectedServer != null && !_selectedServer.IsLocal)
                {
                    if (!_remoteLoginTested)
                    {
                        _requiresRemoteLogin = _selectedServer.RemoteConnectionManager.RequiresRemoteAccessPassword;
                        _remoteLoginTested = true;
                    }
                    return _requiresRemoteLogin;
                }
                return false;
            }
        }

        public UIHuxleyServer SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                // Assigning null is ignored and keeps the current selection.
                if (value == null)
                    return;

                // Don't allow servers with the same name to be set, there is no point
                // in resetting 'Databases', when they are identical anyway
                if (_selectedServer != null && _selectedServer.Name == value.Name)
                    return;

                // Unsubscribing must happen before the field is replaced, because the helper reads
                // the old server from _selectedServer. Skipping it would leave the old manager
                // calling this controller's handler.
                if (_selectedServer != null)
                {
                    UnsubscribeFromRemotePasswordResetEvent();
                }

                _selectedServer = value;
                SubscribeToRemotePasswordResetEvent();
                InvokeServerChangedEvent();
            }

        }

        public IList<UIHuxleyDatabaseInformation> Databases
        {
            get
            {
                // Each read builds a new list of UI wrappers. It is null when nothing is selected,
                // when a local server is invalid, or when a remote server still needs its
                // password. Reading it for a remote server may trigger the remote password query.
                if (SelectedServer != null)
                {
                    if ((SelectedServer.IsLocal && SelectedServer.IsValid) ||
                        (!SelectedServer.IsLocal && !RequiresRemoteLoginPassword))
                    {
                        return SelectedServer.Databases.Select(ConstructUIModel<IHuxleyDatabaseInformation, UIHuxleyDatabaseInformation>).ToList();
                    }
                }
                return null;
            }
        }


        #endregion properties . . .

        public event EventHandler<EventArgs> ServerChanged;

        public bool OpenImportAssistApplication { get; set; }

        #region Private Methods . . .

        private void InvokeServerChangedEvent()
        {
            ServerChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RemoteConnectionManagerPasswordReset(object sender, EventArgs e)
        {
            // Records the answer as known and negative, so RequiresRemoteLoginPassword stops
            // asking the server once the password has been reset.
            _remoteLoginTested = true;
            _requiresRemoteLogin = false;
        }

        private void SubscribeToRemotePasswordResetEvent()
        {
            if (!_selectedServer.IsLocal)
            {
                // Clearing the flag forces a fresh query for the newly selected remote server.
                _remoteLoginTested = false;
                var remoteConnectionManager = _selectedServer.RemoteConnectionManager;
                if (remoteConnectionManager != null)
                    remoteConnectionManager.PasswordReset += RemoteConnectionManagerPasswordReset;
            }
        }

        private void UnsubscribeFromRemotePasswordResetEvent()
        {
            // Callers must ensure _selectedServer is not null; the SelectedServer setter checks
            // this before calling.
            if (!_selectedServer.IsLocal)
            {
                var remoteConnectionManager = _selectedServer.RemoteConnectionManager;
                if (remoteConnectionManager != null)
                    remoteConnectionManager.PasswordReset -= RemoteConnectionManagerPasswordReset;
            }
        }

        #endregion Private Methods . . .

        #region Overriden Methods . . .
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            if (EntInfo.Parameters != null)
            {
                // Only a parameter list of exactly one boolean is used. Any other shape leaves
                // OpenImportAssistApplication unchanged.
                if (EntInfo.Parameters.Count() == 1)
                {
                    if (EntInfo.Parameters[0] != null)
                    {
                        if (EntInfo.Parameters[0] is bool)
                        {
                            OpenImportAssistApplication = (bool)EntInfo.Parameters[0];
                        }
                    }
                }
            }

        }

        protected override void Cleanup()
        {
            // Dropping all subscribers before base cleanup releases the references this event
            // holds to its listeners.
            ServerChanged = null;
            base.Cleanup();
        }
        #endregion Overridden Methods . . .

    }
}
