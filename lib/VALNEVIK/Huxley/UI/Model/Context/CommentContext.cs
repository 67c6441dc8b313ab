using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class CommentContext : UIContext
    {
        public CommentContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The stored record of that id in a container, or null when there is none.</summary>
        public ICommentContainer GetContainerObject(int id)
        {
            var item = CreateService<ICommentService>(false).GetItemById(id);
            return item == null ? null : new CommentContainer { Comment = item };
        }
    }
}
