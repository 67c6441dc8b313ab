/*
 * Creates and inserts activities through an ActivityService built on the given database.
 * GetNewItem returns an unsaved activity with the identifier trimmed and the name as given; a null
 * identifier stays null. Insert passes the item to the service's InsertItem and returns its
 * result.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddActivityService : IEasyAddActivityService
    {
        private readonly ActivityService _service;

        public EasyAddActivityService(CompanyFileDatabase database)
        {
            _service = new ActivityService(database);
        }

        public IActivity GetNewItem(string identifier, string name)
        {
            var item = _service.GetNewItem();
            item.Identifier = identifier?.Trim();
            item.Name = name;
            return item;
        }

        public IActivity Insert(IActivity item)
        {
            return _service.InsertItem(item);
        }
    }
}
