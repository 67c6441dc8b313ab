/*
 * Creates and inserts locations through a LocationService built on the given database. GetNewItem
 * returns an unsaved location with the identifier trimmed and the name as given; a null identifier
 * stays null. Insert passes the item to the service's InsertItem and returns its result.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddLocationService : IEasyAddLocationService
    {
        private readonly LocationService _service;

        public EasyAddLocationService(CompanyFileDatabase database)
        {
            _service = new LocationService(database);
        }

        public ILocation GetNewItem(string identifier, string name)
        {
            var item = _service.GetNewItem();
            item.Identifier = identifier?.Trim();
            item.Name = name;
            return item;
        }

        public ILocation Insert(ILocation item)
        {
            return _service.InsertItem(item);
        }
    }
}
