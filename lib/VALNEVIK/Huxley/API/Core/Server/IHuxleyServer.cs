/*
 * A database server: its name, whether it is local and valid, the databases it holds, and its
 * remote connection manager.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>A database server that holds company files.</summary>
    public interface IHuxleyServer
    {
        string Name { get; }
        bool IsLocal { get; }
        bool IsValid { get; }
        IEnumerable<IHuxleyDatabaseInformation> Databases { get; }
        IRemoteConnectionManager RemoteConnectionManager { get; }
    }
}
