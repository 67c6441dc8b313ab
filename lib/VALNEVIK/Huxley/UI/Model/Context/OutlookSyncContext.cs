using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the card and contact synchronisation.</summary>
    public class OutlookSyncContext : UIContext
    {
        public OutlookSyncContext(IUIContext context) : base(context)
        {
        }
    }
}
