/*
 * Contract through which the post-login screen gets its container object.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPostLoginContext : IUIContext
    {
        IPostLoginContainer GetContainerObject();
    }
}
