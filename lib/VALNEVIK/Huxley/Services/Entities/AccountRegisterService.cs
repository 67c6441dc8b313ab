/*
 * Stores account registers on top of StoreService, one register per account, year and month. Reads
 * return records through the database's Copy. GetItemByKey falls back to a new unsaved register,
 * so a caller gets a register for any key. Validate keeps the month within 1 to 12 and keeps the
 * key unique among the stored registers.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The monthly registers of the accounts: posting keeps their activity, and history can be entered into them.</summary>
    public class AccountRegisterService : StoreService<IAccountRegister, AccountRegister>, IAccountRegisterService
    {
        public AccountRegisterService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The stored register of that account and month, or an empty unsaved one.</summary>
        public IAccountRegister GetItemByKey(AccountRegisterKey key)
        {
            // When the left side is null, the result is a new register with the key's account,
            // year and month. That register is not stored.
            return Database.Copy(Records.FirstOrDefault(r => r.AccountId == key.AccountId && r.Year == key.Year && r.Month == key.Month))
                ?? new AccountRegister { AccountId = key.AccountId, Year = key.Year, Month = key.Month };
        }

        public IEnumerable<IAccountRegister> GetAccountRegisters(int accountId)
        {
            return Records.Where(r => r.AccountId == accountId).Select(Database.Copy).ToList();
        }

        protected override IEnumerable<IValidationResult> Validate(IAccountRegister item)
        {
            if (item.Month < 1 || item.Month > 12)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccountRegister.Month), "A register is kept for a month from 1 to 12.");
            }
            // The item's own Id is left out, so saving a register again does not clash with
            // itself. A new month-3 register for an account that already has month 3 of the same
            // year is rejected.
            if (Records.Any(r => r.Id != item.Id && r.AccountId == item.AccountId && r.Year == item.Year && r.Month == item.Month))
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccountRegister.Month), "This account already has a register for that month.");
            }
        }
    }
}
