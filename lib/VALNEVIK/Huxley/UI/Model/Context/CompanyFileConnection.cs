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
    }
}
