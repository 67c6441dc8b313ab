/*
 * Deletes an account from the company file after checking that it may go. The check collects every
 * rule the account breaks into one list and throws them together as a HuxleyValidationException,
 * so a caller sees both errors at once. Only when no rule is broken is the account removed, along
 * with its registers, and the file saved. The warnings list always comes back empty.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Deletes accounts that hold no balance and that nothing has been posted to.</summary>
    public class AccountContainerService : IAccountContainerService
    {
        private readonly CompanyFileDatabase _database;

        public AccountContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public void DeleteItem(int id)
        {
            // This overload drops both the result and the warnings, so a missing id simply does
            // nothing.
            IEnumerable<IValidationResult> warnings;
            DeleteItem(id, out warnings);
        }

        public bool DeleteItem(int id, out IEnumerable<IValidationResult> warnings)
        {
            warnings = new List<IValidationResult>();
            var accounts = _database.Table<Account>();
            var account = accounts.FirstOrDefault(a => a.Id == id);
            if (account == null)
            {
                // An unknown id is not an error here: nothing is removed, and false is returned.
                return false;
            }
            var errors = new List<IValidationResult>();
            if (account.CurrentBalance != 0)
            {
                errors.Add(new ValidationResult(Severity.Error, nameof(Account.CurrentBalance), "An account with a balance cannot be deleted."));
            }
            // Posting is judged by general journal lines that name the account and by transfers
            // from or to it.
            if (_database.Table<GeneralJournal>().Any(j => j.Lines.Any(l => l.AccountId == id)) || _database.Table<TransferMoney>().Any(t => t.AccountFromId == id || t.AccountToId == id))
            {
                errors.Add(new ValidationResult(Severity.Error, nameof(Account.Id), "An account that transactions have been posted to cannot be deleted."));
            }
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            accounts.Remove(account);
            // ToList collects the matching registers first, so the table is not changed while it
            // is being enumerated.
            foreach (var register in _database.Table<AccountRegister>().Where(r => r.AccountId == id).ToList())
            {
                _database.Table<AccountRegister>().Remove(register);
            }
            _database.Save();
            return true;
        }
    }
}
