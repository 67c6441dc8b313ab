/*
 * Declares a context with no members of its own; everything it offers comes from UIContext, built
 * from the session.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The user list screen's context.</summary>
    public class UserContext : UIContext
    {
        public UserContext(IUIContext session) : base(session)
        {
        }
    }
}
