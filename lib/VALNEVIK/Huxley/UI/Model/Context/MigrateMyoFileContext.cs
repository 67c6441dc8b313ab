using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class MigrateMyoFileContext : UIContext, IMigrateMyoFileContext
    {
        public MigrateMyoFileContext(IUIContext session) : base(session)
        {
        }
    }
}
