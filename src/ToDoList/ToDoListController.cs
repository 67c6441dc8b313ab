using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class ToDoListController : BaseController
    {
        public ToDoListController()
        { }

        /// <summary>
        /// Fails with InvalidCastException if Context is another type.
        /// </summary>
        public void SetCurrentContextToDoContainerType(ToDoContainerType type)
        {
            ((ToDoListContext) Context).ToDoContainerType = type;
        }
    }
}
