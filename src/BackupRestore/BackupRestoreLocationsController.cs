/*
 * Tracks the server chosen as a backup or restore location and lists its databases. Selecting a
 * server with a new name raises ServerChanged. For a remote server, it also subscribes to that
 * server's password reset event and unsubscribes from the previous remote server's. Whether a
 * remote password is needed is asked of the connection manager once per selection and cached, and
 * a password reset clears that requirement. Databases are listed only when the selected server is
 * local and valid, or remote and needs no password.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Controllers.BackupRestore
{
    public class BackupRestoreLocationsController : BaseController
    {
        bool _localServersOnly = true;
        /// <summary>
        /// Set once the remote password requirement has been read for the current selection; reset
        /// when a new remote server is selected.
        /// </summary>
        private bool _remoteLoginTested;
        private bool _requiresRemoteLogin;
        private IList<UIHuxleyServer> _servers;
        private UIHuxleyServer _selectedServer;

        public event EventHandler<EventArgs> ServerChanged;
        
        /// <summary>
        /// Gets/sets a value indicating whether the drop down list should only show results for servers on the local machine, or only default on remote servers.
        /// </summary>
        public bool LocalServersOnly
        {
            get
            {
                return _localServersOnly;
            }
            set 
            {
                if (_localServersOnly != value)
                {
                    _localServersOnly = value;
                    // Changing the flag drops the cached server list, while setting the same value
                    // keeps it.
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
                // No selection or a local server never needs a remote password.
                if (SelectedServer != null && !SelectedServer.IsLocal)
                {
                    if (!_remoteLoginTested)
                    {
                        // The connection manager is queried only on the first read after a
                        // selection, and later reads return the cached answer.
                        _requiresRemoteLogin = SelectedServer.RemoteConnectionManager.RequiresRemoteAccessPassword;
                        _remoteLoginTested = true;
                    }
                    return _requiresRemoteLogin;
                }
                return false;
            }
        }

        public UIHuxleyServer SelectedServer
        {
            get
            {
                return _selectedServer;
            }
            set
            {
                // Null is ignored, leaving the current selection in place.
                if (value == null)
                {
                    return;
                }

                // Unsubscribe if the old one was remote and the new one is a different server.
                if (_selectedServer != null && _selectedServer.Name != value.Name)
                {
                    UnsubscribeFromRemotePasswordResetEvent();
                } 

                // Servers are compared by Name, so assigning another object with the same name
                // changes nothing and raises no event.
                if (_selectedServer == null || _selectedServer.Name != value.Name)
                {
                    _selectedServer = value;
                    SubscribeToRemotePasswordResetEvent();
                    InvokeServerChangedEvent();
                }
            }
        }

        private void InvokeServerChangedEvent()
        {
            if (ServerChanged != null)
            {
                ServerChanged(this, EventArgs.Empty);
            }
        }

        public IList<UIHuxleyDatabaseInformation> Databases
        {
            get
            {
                if (SelectedServer != null)
                {
                    // && binds tighter than ||, so this reads as (local and valid) or (remote and
                    // no password needed); any other case returns null.
                    if ((SelectedServer.IsLocal && SelectedServer.IsValid) || !SelectedServer.IsLocal && !RequiresRemoteLoginPassword)
                    {
                        IList<UIHuxleyDatabaseInformation> objs = new List<UIHuxleyDatabaseInformation>();
                        var dbs = SelectedServer.Databases; 
                        foreach (var item in dbs)
                        {
                            objs.Add(ConstructUIModel<IHuxleyDatabaseInformation, UIHuxleyDatabaseInformation>(item));
                        }
                        return objs;
                    }
                }
                return null;                
            }
        }

        private void RemoteConnectionManagerPasswordReset(object sender, EventArgs e)
        {
            // A password reset marks the requirement as known and not needed, so the next
            // RequiresRemoteLoginPassword read returns false without querying.
            _remoteLoginTested = true;
            _requiresRemoteLogin = false;
        }

        private void SubscribeToRemotePasswordResetEvent()
        {
            if (!_selectedServer.IsLocal)
            {
                _remoteLoginTested = false;
                IRemoteConnectionManager manager = _selectedServer.RemoteConnectionManager;
                if (manager != null)
                {
                    manager.PasswordReset += RemoteConnectionManagerPasswordReset;
                }
            }
        }

        private void UnsubscribeFromRemotePasswordResetEvent()
        {
            if (!_selectedServer.IsLocal)
            {
                IRemoteConnectionManager manager = _selectedServer.RemoteConnectionManager;
                if (manager != null)
                {
                    manager.PasswordReset -= RemoteConnectionManagerPasswordReset;
                }
            }
        }
    }
}
