using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the to-do list, giving what is due.</summary>
    public interface IToDoListContext
    {
        IToDoListContainer GetContainerObject();
    }
}
