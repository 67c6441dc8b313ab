using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The company's GST return options, one record of the company file.</summary>
    public class NZGSTReturnOptionsService : INZGSTReturnOptionsService
    {
        private readonly CompanyFileDatabase _database;

        public NZGSTReturnOptionsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The stored options, or null when none have been saved.</summary>
        public INZGSTReturnOptions GetNZGSTReturnOptions()
        {
            return _database.Copy(_database.Table<NZGSTReturnOptions>().FirstOrDefault());
        }

        public INZGSTReturnOptions GetNewNZGSTReturnOptions()
        {
            return new NZGSTReturnOptions();
        }

        public INZGSTReturnOptions SetNZGSTReturnOptions(INZGSTReturnOptions options)
        {
            var table = _database.Table<NZGSTReturnOptions>();
            table.Clear();
            table.Add(_database.Copy((NZGSTReturnOptions)options));
            _database.Save();
            return GetNZGSTReturnOptions();
        }
    }
}
