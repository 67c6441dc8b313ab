/*
 * Declares a context that adds no members to UIContext; its constructor only passes the session
 * on.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class UploadOfflineFileContext : UIContext, IUploadOfflineFileContext
    {
        public UploadOfflineFileContext(IUIContext session) : base(session)
        {
        }
    }
}
