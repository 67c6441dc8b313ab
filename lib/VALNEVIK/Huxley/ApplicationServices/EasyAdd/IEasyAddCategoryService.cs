using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a category straight from the category ID typed into its lookup.</summary>
    public interface IEasyAddCategoryService : IServiceBase
    {
        ICategory GetNewItem(string identifier, string name);
        ICategory Insert(ICategory item);
    }
}
