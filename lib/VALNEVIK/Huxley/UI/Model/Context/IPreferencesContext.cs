using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The preferences screens' context: the preferences being edited, saved as one.</summary>
    public interface IPreferencesContext : IUIContext
    {
        IPreferencesContainer GetContainerObject();
    }
}
