/*
 * Gives the category list screen one container holding every category in the file, each passed
 * through Database.Copy and read afresh on each call.
 */
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The category list screen's context: every category of the file as summaries.</summary>
    public class CategoryListContext : UIContext, ICategoryListContext
    {
        public CategoryListContext(IUIContext context) : base(context)
        {
        }

        public ICategoryListContainer GetContainerObject()
        {
            return new CategoryContainer { Categories = Database.Table<Data.Category>().Select(Database.Copy).ToList() };
        }
    }
}
