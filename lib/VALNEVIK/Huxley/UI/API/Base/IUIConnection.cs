namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>How the open company file is reached.</summary>
    public interface IUIConnection
    {
        bool IsCloudConnection { get; }
        bool IsForInProcMode { get; }
        bool IsForInProcOrNetworkMode { get; }
        string Server { get; }
    }
}
