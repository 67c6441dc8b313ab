/*
 * Creates and inserts custom list values through a CustomListValueService built on the given
 * database. GetNewItem returns an unsaved value tied to the given custom list id, with the name
 * trimmed; a null name stays null. Insert passes the item to the service's InsertItem and returns
 * its result.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddCustomListValueService : IEasyAddCustomListValueService
    {
        private readonly CustomListValueService _service;

        public EasyAddCustomListValueService(CompanyFileDatabase database)
        {
            _service = new CustomListValueService(database);
        }

        public ICustomListValue GetNewItem(int customListId, string name)
        {
            var item = _service.GetNewItem();
            item.CustomListId = customListId;
            item.Name = name?.Trim();
            return item;
        }

        public ICustomListValue Insert(ICustomListValue item)
        {
            return _service.InsertItem(item);
        }
    }
}
