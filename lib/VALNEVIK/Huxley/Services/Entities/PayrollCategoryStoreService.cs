/*
 * Stores payroll categories of one record type through the shared store service, checking each new
 * one before it is written. InsertItem runs Validate first and throws when any finding is an
 * error. Only then does it give the record an id one above the highest across every stored
 * PayrollCategory, store a copy, save the database and return a further copy. Validate reports a
 * blank name, or a name another category of any kind already uses, ignoring case.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The payroll categories of one kind. A category gets an id no category of any kind has, and
    /// needs a name no other category has.
    /// </summary>
    public abstract class PayrollCategoryStoreService<TEntity, TRecord> : StoreService<TEntity, TRecord>
        where TEntity : class, IPayrollCategory
        where TRecord : PayrollCategory, TEntity, new()
    {
        protected PayrollCategoryStoreService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// Results hold every validation finding, warnings included, and only errors stop the
        /// insert. The caller's object gets the new id, while the stored record and the returned
        /// one are separate copies of it.
        /// </summary>
        public override TEntity InsertItem(TEntity item, out IEnumerable<IValidationResult> results)
        {
            results = Validate(item).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            // The cast needs the item to be a TRecord instance at run time.
            var record = (TRecord)item;
            // DefaultIfEmpty gives 0 on an empty table, so the first category gets id 1; with ids
            // 3 and 7 stored across any kinds, the next is 8.
            record.Id = Database.FindAll<PayrollCategory>().Select(c => c.Id).DefaultIfEmpty().Max() + 1;
            var stored = Database.Copy(record);
            Records.Add(stored);
            Database.Save();
            return Database.Copy(stored);
        }

        /// <summary>
        /// The trimmed name is compared with each stored name without case, skipping the record
        /// with the same id so an update may keep its own name: " wages " clashes with a stored
        /// "Wages".
        /// </summary>
        protected override IEnumerable<IValidationResult> Validate(TEntity item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "A payroll category needs a name.");
            }
            else if (Database.FindAll<PayrollCategory>().Any(c => c.Id != item.Id && string.Equals(c.Name, item.Name.Trim(), System.StringComparison.OrdinalIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "Another payroll category has this name.");
            }
        }
    }
}
