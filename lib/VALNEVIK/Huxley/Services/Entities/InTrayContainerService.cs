/*
 * Counts the stored documents not yet linked to a business event.
 */
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class InTrayContainerService : IInTrayContainerService
    {
        private readonly CompanyFileDatabase _database;

        public InTrayContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The documents still waiting in the In Tray.</summary>
        public int GetInTrayDocumentsCount()
        {
            // Links without a business event don't count. Their ids are turned to text to compare
            // with the documents' ids, and the list is loaded once before counting.
            var linked = _database.Table<LinkedDocument>().Where(l => l.BusinessEventUid != null).Select(l => l.DocumentId.ToString()).ToList();
            return _database.Table<Document>().Count(d => !linked.Contains(d.DocumentId));
        }
    }
}
