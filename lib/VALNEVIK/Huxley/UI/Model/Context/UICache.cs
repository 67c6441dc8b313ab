using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Copies of the records of the company file that are of the asked type.</summary>
    public class UICache : IUICache
    {
        private readonly CompanyFileDatabase _database;

        public UICache(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<T> GetItemList<T>() where T : class
        {
            return _database.FindAll<T>().Select(_database.Copy).ToList();
        }
    }
}
