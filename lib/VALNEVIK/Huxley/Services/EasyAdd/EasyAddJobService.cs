/*
 * Creates and inserts jobs through a JobService built on the given database. GetNewItem returns an
 * unsaved job with the identifier trimmed and the name as given; a null identifier stays null.
 * Insert passes the item to the service's InsertItem and returns its result.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddJobService : IEasyAddJobService
    {
        private readonly JobService _service;

        public EasyAddJobService(CompanyFileDatabase database)
        {
            _service = new JobService(database);
        }

        public IJob GetNewItem(string identifier, string name)
        {
            var item = _service.GetNewItem();
            item.Identifier = identifier?.Trim();
            item.Name = name;
            return item;
        }

        public IJob Insert(IJob item)
        {
            return _service.InsertItem(item);
        }
    }
}
