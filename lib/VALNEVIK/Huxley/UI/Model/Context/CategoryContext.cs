using System.Linq;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The category detail screen's context.</summary>
    public class CategoryContext : UIContext
    {
        public CategoryContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The category of that id in a container, or null when it is not stored.</summary>
        public ICategoryContainer GetContainerObject(int categoryId)
        {
            var category = CreateService<ICategoryService>(false).GetItemById(categoryId);
            return category == null ? null : new CategoryContainer { Category = category };
        }

        public bool isCategoryExists(int categoryId)
        {
            return Database.Table<Data.Category>().Any(c => c.Id == categoryId);
        }
    }
}
