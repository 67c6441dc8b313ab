using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The e-mail assistant's context: the preferences with the sender profile being edited, saved as one.</summary>
    public interface ICompanySendEmailProfileContext : IUIContext
    {
        ICompanySendEmailProfileContainer GetContainerObject();
    }
}
