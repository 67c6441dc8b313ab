/*
 * Passes requests to get or regenerate the in-tray's unique email address straight to
 * IInTrayContext; the Context cast throws if the base context is another type.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.UI.Controllers.InTray;

public class InTrayEmailInController : BaseController
{
    public InTrayEmailInController()
    {
    }

    public new IInTrayContext Context => (IInTrayContext)base.Context;

    public string GetUniqueEmailAddress()
    {
        return Context.GetUniqueEmailAddress();
    }
    
    public string RegenerateUniqueEmailAddress()
    {
        return Context.RegenerateUniqueEmailAddress();
    }
}
