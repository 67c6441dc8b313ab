using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The payroll categories of one kind, kept in the one table of every payroll category.
    /// A category needs a name no other category has.
    /// </summary>
    public abstract class PayrollCategoryStoreService<TEntity, TRecord> : StoreService<TEntity, TRecord>
        where TEntity : class, IPayrollCategory
        where TRecord : class, TEntity, new()
    {
        private readonly PayrollCategoryType[] _types;

        protected PayrollCategoryStoreService(CompanyFileDatabase database, params PayrollCategoryType[] types) : base(database)
        {
            _types = types;
        }

        public override TEntity GetItemById(int id)
        {
            var item = base.GetItemById(id);
            return item != null && _types.Contains(item.Type) ? item : null;
        }

        public override IEnumerable<TEntity> GetAllItems()
        {
            return base.GetAllItems().Where(c => _types.Contains(c.Type)).ToList();
        }

        public override TEntity GetNewItem()
        {
            var item = new TRecord();
            item.Type = _types[0];
            return item;
        }

        protected override IEnumerable<IValidationResult> Validate(TEntity item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "A payroll category needs a name.");
            }
            else if (Records.Any(c => c.Id != item.Id && string.Equals(c.Name, item.Name.Trim(), System.StringComparison.OrdinalIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "Another payroll category has this name.");
            }
        }
    }
}
