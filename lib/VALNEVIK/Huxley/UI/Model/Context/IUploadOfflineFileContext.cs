using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of uploading an offline company file: the presenter opens the file to check its activation.</summary>
    public interface IUploadOfflineFileContext : IUIContext
    {
    }
}
