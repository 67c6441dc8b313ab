using System;
using System.IO;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Migrating an older company file: to this computer's library, or to a network library when its servers run (then the program is in network mode).</summary>
    public class MigrateMyoFileContext : UIContext, IMigrateMyoFileContext
    {
        private readonly IServiceStatusInfo _serviceStatusInfo = new ServiceStatusInfo();

        public MigrateMyoFileContext(IUIContext session) : base(session)
        {
        }

        public bool AreLocatorAndLibraryServersRunning => _serviceStatusInfo.AreLocatorAndLibraryServersRunning;

        public bool AreCompleteSetOfLocalServersRunning => _serviceStatusInfo.AreCompleteSetOfLocalServersRunning(Version);

        public bool InNetworkMode => AreLocatorAndLibraryServersRunning;

        /// <summary>The documents folder shared by all users of this computer; empty where the system has none.</summary>
        public string GetAllUsersDocumentsPath(bool create)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            if (create && path.Length > 0)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
