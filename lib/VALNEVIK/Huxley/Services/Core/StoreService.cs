using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Services.Core
{
    /// <summary>
    /// The common work of every service over the company file: records of one type read, added,
    /// changed and deleted, each change checked by the service's rules and written to the file.
    /// </summary>
    public abstract class StoreService<TEntity, TRecord> : IBusinessObjectService<TEntity>, IDeletingService, IValidator
        where TEntity : class, IBusinessObject
        where TRecord : class, TEntity, new()
    {
        protected StoreService(CompanyFileDatabase database)
        {
            Database = database;
        }

        protected CompanyFileDatabase Database { get; }

        protected IList<TRecord> Records => Database.Table<TRecord>();

        public virtual TEntity GetItemById(int id)
        {
            return Database.Copy(Records.FirstOrDefault(r => r.Id == id));
        }

        public virtual IEnumerable<TEntity> GetAllItems()
        {
            return Records.Select(Database.Copy).ToList();
        }

        public virtual TEntity GetNewItem()
        {
            return new TRecord();
        }

        public TEntity InsertItem(TEntity item)
        {
            IEnumerable<IValidationResult> results;
            return InsertItem(item, out results);
        }

        /// <summary>
        /// Stores a new record under the next free id. Errors stop it; warnings are reported
        /// and do not.
        /// </summary>
        public virtual TEntity InsertItem(TEntity item, out IEnumerable<IValidationResult> results)
        {
            results = CheckRules(item);
            var record = (TRecord)item;
            record.Id = Database.NextId<TRecord>();
            var stored = Database.Copy(record);
            Records.Add(stored);
            OnSaving(stored);
            Database.Save();
            return Database.Copy(stored);
        }

        public TEntity UpdateItem(TEntity item)
        {
            IEnumerable<IValidationResult> results;
            return UpdateItem(item, out results);
        }

        public virtual TEntity UpdateItem(TEntity item, out IEnumerable<IValidationResult> results)
        {
            results = CheckRules(item);
            var index = IndexOf(item.Id);
            if (index < 0)
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, "Id", "The record no longer exists.") });
            }
            var stored = Database.Copy((TRecord)item);
            Records[index] = stored;
            OnSaving(stored);
            Database.Save();
            return Database.Copy(stored);
        }

        /// <summary>Deletes past the record's warnings (asked about already, or not asked), never past its errors.</summary>
        public void DeleteItem(int id)
        {
            var index = IndexOf(id);
            if (index < 0)
            {
                return;
            }
            var errors = ValidateDelete(Records[index]).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            OnDeleting(Records[index]);
            Records.RemoveAt(index);
            Database.Save();
        }

        /// <summary>Deletes only when the record raises no warnings, and reports them otherwise.</summary>
        public bool DeleteItem(int id, out IEnumerable<IValidationResult> warnings)
        {
            var record = Records.FirstOrDefault(r => r.Id == id);
            warnings = record == null ? new List<IValidationResult>() : ValidateDelete(record).ToList();
            if (warnings.Any(w => w.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(warnings);
            }
            if (warnings.Any())
            {
                return false;
            }
            DeleteItem(id);
            return true;
        }

        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var item = businessObject as TEntity;
            if (item == null)
            {
                return Enumerable.Empty<IValidationResult>();
            }
            var names = (propertyNames ?? Enumerable.Empty<string>()).ToList();
            return Validate(item).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        /// <summary>The rules of a record; an Error stops its save.</summary>
        protected virtual IEnumerable<IValidationResult> Validate(TEntity item)
        {
            return Enumerable.Empty<IValidationResult>();
        }

        /// <summary>What stands against deleting a record; warnings ask first, errors stop it.</summary>
        protected virtual IEnumerable<IValidationResult> ValidateDelete(TEntity item)
        {
            return Enumerable.Empty<IValidationResult>();
        }

        /// <summary>Work done to a record as it is stored, such as posting it.</summary>
        protected virtual void OnSaving(TRecord record)
        {
        }

        protected virtual void OnDeleting(TRecord record)
        {
        }

        private IList<IValidationResult> CheckRules(TEntity item)
        {
            var results = Validate(item).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            return results;
        }

        private int IndexOf(int id)
        {
            for (var i = 0; i < Records.Count; i++)
            {
                if (Records[i].Id == id)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
