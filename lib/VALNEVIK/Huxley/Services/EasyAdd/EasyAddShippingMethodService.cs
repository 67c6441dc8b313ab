/*
 * Creates and inserts shipping methods through a ShippingMethodService built on the given
 * database. GetNewItem returns an unsaved shipping method whose description is set exactly as
 * given, without trimming. Insert hands the item to the service's InsertItem and returns what that
 * call returns.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddShippingMethodService : IEasyAddShippingMethodService
    {
        private readonly ShippingMethodService _service;

        public EasyAddShippingMethodService(CompanyFileDatabase database)
        {
            _service = new ShippingMethodService(database);
        }

        public IShippingMethod GetNewItem(string description)
        {
            var item = _service.GetNewItem();
            item.Description = description;
            return item;
        }

        public IShippingMethod Insert(IShippingMethod item)
        {
            return _service.InsertItem(item);
        }
    }
}
