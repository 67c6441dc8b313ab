/*
 * Creates and inserts categories through a CategoryService built on the given database. GetNewItem
 * returns an unsaved category with the identifier trimmed and the name as given; a null identifier
 * stays null. Insert hands the item to the service's InsertItem and returns its result.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddCategoryService : IEasyAddCategoryService
    {
        private readonly CategoryService _service;

        public EasyAddCategoryService(CompanyFileDatabase database)
        {
            _service = new CategoryService(database);
        }

        public ICategory GetNewItem(string identifier, string name)
        {
            var item = _service.GetNewItem();
            item.Identifier = identifier?.Trim();
            item.Name = name;
            return item;
        }

        public ICategory Insert(ICategory item)
        {
            return _service.InsertItem(item);
        }
    }
}
