/*
 * Deletes a general journal through GeneralAccountingService, then removes the linked document
 * records that point at its Uid, saving once at the end.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Deletes a general journal, taking its lines off the account balances, with the document links kept for it.</summary>
    public class RecordJournalContainerService : IRecordJournalContainerService
    {
        private readonly CompanyFileDatabase _database;

        public RecordJournalContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public void DeleteItem(int id)
        {
            IEnumerable<IValidationResult> warnings;
            DeleteItem(id, out warnings);
        }

        public bool DeleteItem(int id, out IEnumerable<IValidationResult> warnings)
        {
            // The Uid is read first, while the journal is still stored; an unknown id gives null.
            var uid = _database.Table<GeneralJournal>().FirstOrDefault(j => j.Id == id)?.UID?.ToString();
            if (!new GeneralAccountingService(_database).DeleteItem(id, out warnings))
            {
                return false;
            }
            var links = _database.Table<LinkedDocument>();
            // When the delete fails, nothing here runs and the links stay. ToList lets links be
            // removed while looping, and a null Uid removes none.
            foreach (var link in links.Where(l => uid != null && l.BusinessEventUid == uid).ToList())
            {
                links.Remove(link);
            }
            _database.Save();
            return true;
        }
    }
}
