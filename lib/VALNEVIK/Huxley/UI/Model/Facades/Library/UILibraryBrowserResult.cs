namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    /// <summary>What the user chose in the library browser: a company file or folder, and the library it is in.</summary>
    public class UILibraryBrowserResult
    {
        public UILibraryBrowserResult(string serverName)
        {
            ServerName = serverName;
        }

        public UILibraryBrowserResult(string serverName, string serverAddress, int serverPort, string path) : this(serverName)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            RelativePath = path;
        }

        public string ServerName { get; }
        public string ServerAddress { get; }
        public int ServerPort { get; }
        public string FileName { get; set; }
        public string DisplayName { get; set; }
        public string RelativePath { get; set; }
        public string FullPath { get; set; }
    }
}
