/*
 * Gives the restore screen a restore manager, cloud and library service clients, the network
 * state, the local application data folder and a check of database names.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using VALNEVIK.Huxley.API.BusinessProcesses;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the restore screen: restores backups to this computer or a library server.</summary>
    public class RestoreContext : UIContext, IRestoreContext
    {
        public RestoreContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Created once per context and kept for its lifetime.
        /// </summary>
        public IRestoreManager RestoreManager { get; } = new RestoreManager();

        public ICloudFileClientService CloudFileClientService => CreateCollabService<ICloudFileClientService>();

        public bool IsOnline => NetworkInterface.GetIsNetworkAvailable();

        public string Server { get; set; }

        public int PortNo { get; set; }

        /// <summary>
        /// Built from the current Server and PortNo on each read, so set both first.
        /// </summary>
        public ILibraryService LibraryService => CreateLibraryService(Server, PortNo);

        public string GetCurrentUserApplicationDataPath(bool create)
        {
            // Resolves to a Huxley folder under the user's application data. With create true the
            // folder is made, which does nothing when it already exists.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley");
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public bool IsDatabaseNameReservedWord(string fileName)
        {
            return CreateService<INewCompanyFileServiceHelper>().IsDatabaseNameReservedWord(fileName);
        }
    }
}
