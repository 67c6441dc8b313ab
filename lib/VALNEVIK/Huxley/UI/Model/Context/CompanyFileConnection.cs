using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The connection to a company file: online, or a file opened from disk.</summary>
    public class CompanyFileConnection : IUIConnection
    {
        public CompanyFileConnection(bool isOnlineFile)
        {
            IsCloudConnection = isOnlineFile;
        }

        public bool IsCloudConnection { get; }

        /// <summary>A file from disk is opened by this program itself, on this computer.</summary>
        public bool IsForInProcMode => !IsCloudConnection;

        public bool IsForInProcOrNetworkMode => !IsCloudConnection;

        public string Server => VALNEVIK.Huxley.UI.Resources.Constants.HuxleyServer_Name_Local;
    }
}
