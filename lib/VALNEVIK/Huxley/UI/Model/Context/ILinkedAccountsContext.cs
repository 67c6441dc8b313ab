using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The linked accounts screens' session: gives the linked accounts and the accounts to link, and saves them.</summary>
    public interface ILinkedAccountsContext : IUIContext, IUIContainerProcessContext, IUIContainerContext<ILinkedAccountsContainer>
    {
        ILinkedAccountsContainer GetLinkedAccountContainerObject();
    }
}
