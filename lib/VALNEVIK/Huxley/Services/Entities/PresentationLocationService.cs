/*
 * Lists the stock locations in the company file as copied summaries and tells whether more than
 * one exists.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class PresentationLocationService : IPresentationLocationService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationLocationService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<ILocationSummary> GetLocationList()
        {
            return _database.Table<Location>().Select(_database.Copy).ToList();
        }

        /// <summary>Whether stock is kept at more than one location.</summary>
        public bool IsMultiLocation()
        {
            // Counts every location row whatever its flags, so any two locations make this true.
            return _database.Table<Location>().Count > 1;
        }
    }
}
