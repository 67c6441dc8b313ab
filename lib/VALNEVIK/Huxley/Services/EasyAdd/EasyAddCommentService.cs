/*
 * Creates and inserts comments through a CommentService built on the given database. GetNewItem
 * returns an unsaved comment that carries the description exactly as given, without trimming.
 * Insert hands the item to the service's InsertItem and returns what it returns.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddCommentService : IEasyAddCommentService
    {
        private readonly CommentService _service;

        public EasyAddCommentService(CompanyFileDatabase database)
        {
            _service = new CommentService(database);
        }

        public IComment GetNewItem(string description)
        {
            var item = _service.GetNewItem();
            item.Description = description;
            return item;
        }

        public IComment Insert(IComment item)
        {
            return _service.InsertItem(item);
        }
    }
}
