/*
 * Read-only wrapper over a server description. Each property reads the wrapped server on every
 * access, so nothing is cached and no change is reported. Databases hands back the server's own
 * sequence of unwrapped database descriptions.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    public class UIHuxleyServer : UIObject<IHuxleyServer>
    {
        public UIHuxleyServer() { }

        public UIHuxleyServer(IHuxleyServer server) : base(server) { }

        public string Name => BusinessObject.Name;

        public bool IsLocal => BusinessObject.IsLocal;

        public bool IsValid => BusinessObject.IsValid;

        public IEnumerable<IHuxleyDatabaseInformation> Databases => BusinessObject.Databases;

        public IRemoteConnectionManager RemoteConnectionManager => BusinessObject.RemoteConnectionManager;
    }
}
